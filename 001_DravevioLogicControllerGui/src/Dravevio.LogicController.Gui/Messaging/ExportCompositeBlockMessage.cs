/*
 * Bus message carrying one element template, exposed read-only to its handlers as Descriptor.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class ExportCompositeBlockMessage : Message
    {
        public ExportCompositeBlockMessage(IElementTemplate descriptor)
        {
            Descriptor = descriptor;
        }

        public IElementTemplate Descriptor { get; private set; }
    }
}
