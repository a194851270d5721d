using System.Windows.Controls;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// A panel of the editor's side bar that folds up under its header
    /// </summary>
    public class AccordionItem : Expander
    {
    }
}
