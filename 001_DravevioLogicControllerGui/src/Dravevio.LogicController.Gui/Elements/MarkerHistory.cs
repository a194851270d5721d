/*
 * Records when each marker was last touched and uses that record to rank the markers a given
 * marker could be paired with. Touch and RemoveMarker update the timestamp map, then raise
 * MarkersUpdated and a Reset CollectionChanged. MatchedMarker resolves data types through the
 * datatype provider and keeps repository markers of the other class whose type fits. It adds
 * partners that are already linked and orders the result by recency.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Linq;

  using Dravevio.LogicController.Circuitry;
  using Dravevio.LogicController.Extensions;
  using Dravevio.LogicController.Gui.Extensions;

  public class MarkerHistory : IMarkerHistory
  {
    private readonly IDatatypeQueryProvider _datatypeProvider;

    /// <summary>
    /// Keys are marker instances and values are UTC times of the last touch; a marker that was
    /// never touched has no entry.
    /// </summary>
    private readonly IDictionary<IVisualMarker, DateTime> _accessHistory = new Dictionary<IVisualMarker, DateTime>();

    public MarkerHistory(IDatatypeQueryProvider datatypeProvider)
    {
      _datatypeProvider = datatypeProvider;
    }

    public IObjectRepository Repository
    {
      get { return _datatypeProvider.Repository; }
    }

    public void RemoveMarker(params IVisualElement[] markers)
    {
      // Elements that are not markers are dropped; the resulting array selects the IVisualMarker
      // overload.
      RemoveMarker(markers.OfType<IVisualMarker>().ToArray());
    }

    public void RemoveMarker(params IVisualMarker[] markers)
    {
      // A null or empty input returns before any event is raised.
      if (markers == null || markers.Length == 0)
      {
        return;
      }

      // Markers without an entry are skipped, so removing an untracked marker is harmless.
      markers.Foreach(Remove);

      RaiseMarkersUpdated();
    }

    private void Remove(IVisualMarker marker)
    {
      if (_accessHistory.ContainsKey(marker))
      {
        _accessHistory.Remove(marker);
      }
    }

    public event EventHandler MarkersUpdated;

    private void RaiseMarkersUpdated()
    {
      if (MarkersUpdated != null)
      {
        MarkersUpdated(this, EventArgs.Empty);
      }

      if (CollectionChanged != null)
      {
        // Reset is used because a touch or removal can reorder any entries in LastAccessed.
        CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }
    }

    public void Touch(params IVisualElement[] marker)
    {
      Touch(marker.OfType<IVisualMarker>().ToArray());
    }

    public void Touch(params IVisualMarker[] marker)
    {
      if (marker == null || marker.Length == 0)
      {
        return;
      }

      marker.Foreach(TouchMarker);

      RaiseMarkersUpdated();
    }

    private void TouchMarker(IVisualMarker marker)
    {
      if (_accessHistory.ContainsKey(marker))
      {
        // Touching an existing marker again only moves its timestamp, so it rises to the front of
        // LastAccessed.
        _accessHistory[marker] = DateTime.UtcNow;
      }
      else
      {
        _accessHistory.Add(marker, DateTime.UtcNow);
      }
    }
    
    public IEnumerable<IVisualMarker> MatchedMarker(IVisualMarker marker)
    {
      var datapointType = _datatypeProvider.GetFor(marker.ConnectionPoint);

      // Each candidate's type is resolved through the provider. It must have the same main data
      // type as the reference marker, and its subtype must be assignable to the reference marker's
      // subtype.
      var lookup = _datatypeProvider.Repository
        .GetAll<IVisualMarker>(p => _datatypeProvider.GetFor(p.ConnectionPoint).Type.AsDataType().IsSameDataType(datapointType.Type.AsDataType()) &&
          _datatypeProvider.GetFor(p.ConnectionPoint).Subtype.IsAssignableSubtype(datapointType.Subtype)).ToList();

      // The marker itself and markers of its own class are removed, so an in-marker is only
      // offered out-markers and the other way round.
      var matching = lookup.Except(new[] { marker }).Where(m => m.GetType() != marker.GetType()).ToList();

      // Partners that are already linked stay in the list even after their types no longer match;
      // Distinct then removes duplicates of partners that also matched by type.
      matching.AddRange(NoLongerMatchingButAlreadyLinkedMarkers(marker));

      return matching.Distinct().Order(LastAccessed.ToList());
    }
    

    private IEnumerable<IVisualMarker> NoLongerMatchingButAlreadyLinkedMarkers(IVisualMarker marker)
    {
      if (marker is InMarkerElement)
      {
        var inMarker = (InMarkerElement)marker;

        return inMarker.OutMarkerElement == null ? Enumerable.Empty<IVisualMarker>() : new[] { inMarker.OutMarkerElement };
      }

      if (marker is OutMarkerElement)
      {
        var outMarkerElement = (OutMarkerElement)marker;

        // An out-marker can have several in-markers, and all of them are returned.
        return outMarkerElement.InMarkerElements;
      }

      return Enumerable.Empty<IVisualMarker>();
    }

    public IEnumerable<IVisualMarker> LastAccessed
    {
      // Most recently touched markers come first.
      get { return _accessHistory.OrderByDescending(c => c.Value).Select(c => c.Key); }
    }

    public event NotifyCollectionChangedEventHandler CollectionChanged;
  }
}
