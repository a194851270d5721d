/*
 * A payload-free message type requesting that the property grid refresh.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class RefreshPropertyGridMessage : Message
    {
        public RefreshPropertyGridMessage()
        {
        }
    }
}
