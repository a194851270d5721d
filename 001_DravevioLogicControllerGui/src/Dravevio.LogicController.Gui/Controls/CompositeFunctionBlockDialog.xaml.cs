using System.Windows;

namespace Dravevio.LogicController.Gui.Controls
{
    public partial class CompositeFunctionBlockDialog
    {
        public CompositeFunctionBlockDialog()
        {
            InitializeComponent();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
