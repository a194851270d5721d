using System.Windows;

namespace Dravevio.LogicController.Gui.Controls
{
    public partial class ExportCfbDialog
    {
        public ExportCfbDialog()
        {
            InitializeComponent();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
