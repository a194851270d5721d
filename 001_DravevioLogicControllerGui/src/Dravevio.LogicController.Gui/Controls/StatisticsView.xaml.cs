using System.Windows;

namespace Dravevio.LogicController.Gui.Controls
{
    public partial class StatisticsView
    {
        public StatisticsView()
        {
            // Loads the XAML-defined layout and controls for this view.
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A modal caller receives true as the dialog's result.
            DialogResult = true;

            Close();
        }
    }
}
