/*
 * Bus message carrying the current zoom as an int, read through CurrentZoom.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class ZoomFactorMessage : Message
    {
        public ZoomFactorMessage(int currentZoom)
        {
            CurrentZoom = currentZoom;
        }

        public int CurrentZoom { get; private set; }
    }
}
