/*
 * Bus message carrying one element template, stored as given and exposed read-only through
 * Template.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class EditCompositeBlockMessage : Message
    {
        public EditCompositeBlockMessage(IElementTemplate template)
        {
            Template = template;
        }

        public IElementTemplate Template { get; private set; }
    }
}
