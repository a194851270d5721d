namespace Dravevio.LogicController.Gui.WeakEventManager
{
    using Dravevio.LogicController.Gui.Elements;

    /// <summary>
    /// Tells weakly that the markers of an <see cref="IMarkerHistory"/> were touched or removed.
    /// </summary>
    public class MarkerUpdateEventManager : WeakEventManagerBase<MarkerUpdateEventManager>
    {
        protected override void StartListening(object source)
        {
            ((IMarkerHistory)source).MarkersUpdated += DeliverEvent;
        }

        protected override void StopListening(object source)
        {
            ((IMarkerHistory)source).MarkersUpdated -= DeliverEvent;
        }
    }
}
