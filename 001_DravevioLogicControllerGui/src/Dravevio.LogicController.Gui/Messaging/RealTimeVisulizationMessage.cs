/*
 * Bus message carrying one flag, DoStart, set once in the constructor for handlers to read.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class RealTimeVisulizationMessage : Message
    {
        public RealTimeVisulizationMessage(bool doStart)
        {
            DoStart = doStart;
        }

        public bool DoStart { get; private set; }
    }
}
