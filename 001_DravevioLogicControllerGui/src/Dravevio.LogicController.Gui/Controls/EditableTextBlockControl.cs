using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// The name of an item on the diagram, edited in place; the edited name goes to the diagram item, which renames the item
    /// </summary>
    public class EditableTextBlockControl : EditableControlBase
    {
        public EditableTextBlockControl()
            : base(PartTabHeader)
        {
        }

        protected override void OnCommit(string text)
        {
            this.FindVisualParent<DiagramItem>().Text = text;
        }
    }
}
