/*
 * Holds the export dialog's file name and protection choice. A block that was protected at
 * construction cannot be unprotected: the Protected setter ORs in the original flag, and
 * CanChangeProtection is false. Browse fills FileName from a save dialog. OkCommand does nothing
 * itself; it is enabled only once a file name is set.
 */
using System.Windows.Input;
using Dravevio.LogicController.Gui.Properties;
using Microsoft.Win32;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The export dialog of a composite function block: the file to write and whether the block goes out protected;
    /// a protected block can only be exported protected
    /// </summary>
    public class ExportCfbViewModel : NotificationObject
    {
        private readonly bool _isProtected;
        private string _fileName;
        private bool _protected;

        public ExportCfbViewModel(bool isProtected)
        {
            _isProtected = isProtected;
            // Starts checked when the block is protected, so the dialog opens showing the only
            // allowed choice.
            _protected = isProtected;
        }

        public string FileName
        {
            get { return _fileName; }
            set { Set(_fileName, value, fileName => _fileName = fileName); }
        }

        public bool Protected
        {
            get { return _protected; }
            // For example, with isProtected true, setting false stores false || true = true, so
            // the box stays checked.
            set { Set(_protected, value || _isProtected, isProtected => _protected = isProtected); }
        }

        public bool CanChangeProtection
        {
            get { return !_isProtected; }
        }

        public ICommand Browse
        {
            get
            {
                return new RelayCommand(_ =>
                                        {
                                            var dialog = new SaveFileDialog { Title = ElementText.ExportCompositeFunctionBlock, Filter = ElementText.CfbFilesFilter, FileName = FileName };
                                            // ShowDialog returns bool?; null or false counts as a
                                            // cancel and leaves FileName unchanged.
                                            if (dialog.ShowDialog().GetValueOrDefault())
                                            {
                                                FileName = dialog.FileName;
                                            }
                                        });
            }
        }

        public ICommand OkCommand
        {
            // Has an empty action; it serves only to enable OK once the name is non-empty.
            get { return new RelayCommand(_ => { }, _ => !string.IsNullOrEmpty(FileName)); }
        }
    }
}
