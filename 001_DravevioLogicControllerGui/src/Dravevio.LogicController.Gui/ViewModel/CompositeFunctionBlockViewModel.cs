/*
 * Dialog model for creating or editing a composite function block's metadata. Bound fields edit a
 * private copy of the metadata. The OK command writes that copy back onto the original object only
 * when every validation passes and at least one field differs. Validation uses the IDataErrorInfo
 * indexer: Title must be non-empty and unique among the other blocks, and Version must parse as a
 * System.Version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.ViewModel
{
    public class CompositeFunctionBlockViewModel : NotificationObject, IDataErrorInfo
    {
        private const string KeywordSeparator = " ";
        /// <summary>
        /// Working copy that the bindings edit; the caller's object stays unchanged until Apply
        /// runs.
        /// </summary>
        private readonly MetaInformation _metaInfo;
        private readonly MetaInformation _targetMetaInfo;
        private readonly CompositeFunctionBlocks _compositeFunctionBlocks;
        private readonly bool _iamOwner;
        private bool IsEditMode { get; set; }
        public CompositeFunctionBlockViewModel(MetaInformation metaInfo, CompositeFunctionBlocks compositeFunctionBlocks, bool iamOwner, bool isEditMode = false)
        {
            IsEditMode = isEditMode;
            _metaInfo = new MetaInformation
            {
                Author = metaInfo.Author,
                Description = metaInfo.Description,
                Title = metaInfo.Title,
                Version = metaInfo.Version,
                LicenseAgreement = metaInfo.LicenseAgreement,
                Keywords = new List<string>(metaInfo.Keywords),
            };
            _targetMetaInfo = metaInfo;
            _compositeFunctionBlocks = compositeFunctionBlocks;
            _iamOwner = iamOwner;
        }

        public string WindowTitle
        {
            get
            {
                return IsEditMode
                    ? Resources.EditCompositeFunctionBlockEditorTitle
                    : Resources.CreateCompositeFunctionBlockEditorTitle;
            }
         }

        public ICommand OkCommand
        {
            get
            {
                return new RelayCommand(_ => Apply(),
                                        _ => AllInputsValid() && AnyChanges());
            }
        }

        /// <summary>
        /// Keywords are compared after sorting, so "a b" and "b a" count as no change and OK stays
        /// disabled.
        /// </summary>
        private bool AnyChanges()
        {
            return _metaInfo.Title != _targetMetaInfo.Title ||
                    _metaInfo.Author != _targetMetaInfo.Author ||
                    !Equals(_metaInfo.Version, _targetMetaInfo.Version) ||
                    _metaInfo.Description != _targetMetaInfo.Description ||
                    _metaInfo.LicenseAgreement != _targetMetaInfo.LicenseAgreement ||
                    !_metaInfo.Keywords.OrderBy(s => s).SequenceEqual(_targetMetaInfo.Keywords.OrderBy(s => s));
        }

        private void Apply()
        {
            _targetMetaInfo.Title = _metaInfo.Title;
            _targetMetaInfo.Description = _metaInfo.Description;
            // Gives the target its own list so it shares no list with the working copy.
            _targetMetaInfo.Keywords = _metaInfo.Keywords != null ? new List<string>(_metaInfo.Keywords) : null;
            _targetMetaInfo.LicenseAgreement = _metaInfo.LicenseAgreement;
            _targetMetaInfo.Version = _metaInfo.Version;
            _targetMetaInfo.Author = _metaInfo.Author;            
        }

        public bool IamOwner
        {
            get { return _iamOwner; }
            // Assignments are ignored; the value is fixed by the constructor.
            set { }
        }

        public string Title
        {
            get { return _metaInfo.Title; }
            set { Set(Title, value, title => _metaInfo.Title = title); }
        }

        public string Description
        {
            get { return _metaInfo.Description; }
            set { Set(Description, value, description => _metaInfo.Description =  description); }
        }

        public string Version
        {
            get { return _metaInfo.Version.ToString(); }
            set { Set(Version, value, version => _metaInfo.Version = MetaInformation.GetVersion(version)); }
        }

        public string Author
        {
            get { return _metaInfo.Author; }
            set { Set(Author, value, author => _metaInfo.Author = author); }
        }

        public string Keywords
        {
            get { return string.Join(KeywordSeparator, _metaInfo.Keywords); }
            // Splits on single spaces and drops empty entries, so "pid  timer " becomes ["pid",
            // "timer"], and the getter joins them back as "pid timer".
            set { Set(Keywords, value, words => _metaInfo.Keywords = words == null ? null : words.Split(new [] { KeywordSeparator }, StringSplitOptions.RemoveEmptyEntries)); }
        }

        public string LicenseAgreement
        {
            get { return _metaInfo.LicenseAgreement; }
            set { Set(LicenseAgreement, value, agreement => _metaInfo.LicenseAgreement = agreement); }
        }

        private bool AllInputsValid()
        {
            // Valid only when the indexer returns an empty string for both Title and Version.
            return new [] {this["Title"], this["Version"]}.All(string.IsNullOrEmpty);
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Title":
                        if (string.IsNullOrEmpty(Title)) return ErrorText.NameIsEmpty;
                        // A title left the same as the original is accepted without a uniqueness
                        // check. Otherwise every block is checked except the one whose MetaInfo is
                        // this same target object, so a block is never reported as clashing with
                        // itself.
                        if (Title != _targetMetaInfo.Title) 
                            if (_compositeFunctionBlocks.Where(b => b.MetaInfo != _targetMetaInfo)
                                                        .Any(b => b.MetaInfo.Title == Title))
                                return ErrorText.CfbNameNotUnique;
                        break;
                    case "Version":
                        Version version;
                        // System.Version.TryParse needs at least a major and a minor part: "1.2"
                        // passes, while "1" and "abc" fail.
                        if (!System.Version.TryParse(Version, out version)) return ErrorText.VersionIsInvalid;
                        break;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns no object-level error; all errors are reported per property through the indexer.
        /// </summary>
        public string Error { get { return string.Empty; } }
    }
}
