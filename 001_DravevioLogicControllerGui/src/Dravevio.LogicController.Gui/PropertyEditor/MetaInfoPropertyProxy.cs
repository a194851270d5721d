/*
 * Presents an element's meta information to the property grid as read-only values. Each property
 * only forwards to the wrapped MetaInformation and has no setter, so the grid can show these
 * values but not change them. The attributes supply resource keys for localized names and
 * descriptions, put all six properties in the meta-info category and fix their display order.
 * Keywords is the only property that reshapes its source, turning a list into one string.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    /// <summary>
    /// Proxy WRAPPER für dertaillierte Anzeige der MetaInfos eines Elements
    /// </summary>
    public class MetaInfoPropertyProxy
    {
        private readonly MetaInformation _info;

        public MetaInfoPropertyProxy(IVisualElement element)
        {
            // A null element yields an empty MetaInformation instead of a null field, so every
            // getter can read _info without a null check.
            _info = element != null ? element.MetaInfo : new MetaInformation();
        }

        [LocalizableDisplayName("PropertyEditorText.TitleDisplayName")]
        [LocalizableDescription("PropertyEditorText.TitleDescription")]
        [MetaInfoCategory]
        [PropertyOrder(1)]
        public string Title
        {
            get { return _info.Title; }
        }

        [LocalizableDescription("PropertyEditorText.DescriptionDescription")]
        [LocalizableDisplayName("PropertyEditorText.DescriptionDisplayName")]
        [MetaInfoCategory]
        [PropertyOrder(2)]
        public string Description
        {
            get { return _info.Description; }
        }

        [LocalizableDisplayName("PropertyEditorText.VersionDisplayName")]
        [LocalizableDescription("PropertyEditorText.VersionDescription")]
        [MetaInfoCategory]
        [PropertyOrder(3)]
        public Version Version
        {
            get { return _info.Version; }
        }

        [LocalizableDisplayName("PropertyEditorText.AuthorDisplayName")]
        [LocalizableDescription("PropertyEditorText.AuthorDescription")]
        [MetaInfoCategory]
        [PropertyOrder(4)]
        public string Author
        {
            get { return _info.Author; }
        }

        [LocalizableDisplayName("PropertyEditorText.LicenseAgreementDisplayName")]
        [LocalizableDescription("PropertyEditorText.LicenseAgreementDescription")]
        [MetaInfoCategory]
        [PropertyOrder(5)]
        public string LicenseAgreement
        {
            get { return _info.LicenseAgreement; }
        }

        [LocalizableDisplayName("PropertyEditorText.KeywordsDisplayName")]
        [LocalizableDescription("PropertyEditorText.KeywordsDescription")]
        [MetaInfoCategory]
        [PropertyOrder(5)]
        public string Keywords
        {
            // Joins the keywords with single spaces, so a keyword list of "logic" and "timer" is
            // shown as "logic timer".
            get { return string.Join(" ", _info.Keywords); }
        }


    }
}
