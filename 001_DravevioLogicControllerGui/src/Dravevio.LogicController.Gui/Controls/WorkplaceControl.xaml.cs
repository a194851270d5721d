namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// The current worksheet of an editor view model on its own, as the printer lays it out on pages.
    /// </summary>
    public partial class WorkplaceControl
    {
        public WorkplaceControl()
        {
            // Loads the XAML part; named elements are null before this call.
            InitializeComponent();
        }
    }
}
