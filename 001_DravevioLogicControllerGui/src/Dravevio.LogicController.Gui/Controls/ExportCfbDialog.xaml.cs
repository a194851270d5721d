/*
 * Code behind of a dialog that hides its minimize and maximize buttons and sets a true result when
 * OK is clicked.
 */
using System.Windows;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.Controls
{
    public partial class ExportCfbDialog
    {
        public ExportCfbDialog()
        {
            InitializeComponent();
            SourceInitialized += (sender, args) => this.HideMinimizeAndMaximizeButtons();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
