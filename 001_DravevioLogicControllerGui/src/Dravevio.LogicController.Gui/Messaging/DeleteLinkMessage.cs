/*
 * A message holding the Id of one link, set when constructed.
 */
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class DeleteLinkMessage : Message
    {
        public DeleteLinkMessage(Id linkId)
        {
            LinkId = linkId;
        }

        public Id LinkId { get; private set; }
    }
}
