/*
 * Bus message with no payload; handlers react to its type alone.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class RealTimeVisulizationAbortedMessage : Message
    {
    }
}
