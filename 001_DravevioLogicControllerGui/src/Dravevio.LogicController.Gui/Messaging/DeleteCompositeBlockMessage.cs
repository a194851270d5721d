/*
 * Holds the template given at construction as Descriptor, read-only afterwards.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class DeleteCompositeBlockMessage : Message
    {
        public DeleteCompositeBlockMessage(IElementTemplate descriptor)
        {
            Descriptor = descriptor;
        }

        public IElementTemplate Descriptor { get; private set; }
    }
}
