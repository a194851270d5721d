using System.Collections.Generic;
using System.Collections.Specialized;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// Knows the markers of the layout by the time they were last used and which markers match a marker.
    /// </summary>
    public interface IMarkerHistory : INotifyCollectionChanged
    {
        IObjectRepository Repository { get; }
        IEnumerable<IVisualMarker> LastAccessed { get; }
        void Touch(params IVisualElement[] marker);
        void Touch(params IVisualMarker[] marker);
        void RemoveMarker(params IVisualElement[] markers);
        void RemoveMarker(params IVisualMarker[] markers);
        IEnumerable<IVisualMarker> MatchedMarker(IVisualMarker marker);
        event System.EventHandler MarkersUpdated;
    }
}
