/*
 * Code-behind of the device settings dialog: OK applies the view model's changes and closes the
 * dialog with a positive result.
 */
using System.Windows;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Controls
{
    public partial class ChangeDeviceSettingsDialog
    {
        public ChangeDeviceSettingsDialog()
        {
            InitializeComponent();
            // SourceInitialized is raised once the window's handle exists, so the buttons are
            // hidden at that point.
            SourceInitialized += (sender, args) => this.HideMinimizeAndMaximizeButtons();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            ((ChangeDeviceSettingsViewModel)DataContext).Apply();
            // Setting DialogResult on a modally shown window closes it; the caller of ShowDialog
            // receives true.
            DialogResult = true;
        }
    }
}
