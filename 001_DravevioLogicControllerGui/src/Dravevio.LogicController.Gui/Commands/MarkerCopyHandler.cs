/*
 * Reproduces marker links among copied objects, using a map from each original object to its copy.
 * A link is recreated only when both the original in-marker and its out-marker were copied, so
 * links to markers outside the copy set are dropped. Every newly linked copy is recorded and
 * reported to the marker history. Undo removes those markers from the history and redo touches
 * them again, leaving the links themselves as set.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Commands
{
    public class MarkerCopyHandler
    {
        private readonly Dictionary<IObject, IObject> _copiedObjects;
        private readonly IMarkerHistory _markerHistory;
        private readonly List<IVisualMarker> _touched;

        public MarkerCopyHandler(Dictionary<IObject, IObject> copiedObjects, IMarkerHistory markerHistory)
        {
            _copiedObjects = copiedObjects;
            _markerHistory = markerHistory;
            _touched = new List<IVisualMarker>();
        }

        public void Execute()
        {
            foreach (var inMarker in _copiedObjects.Keys.OfType<InMarkerElement>())
            {
                if (inMarker.OutMarkerElement != null)
                {
                    if (_copiedObjects.ContainsKey(inMarker.OutMarkerElement))
                    {
                        var newInMarker = (InMarkerElement) _copiedObjects[inMarker];
                        var newOutMarker = (OutMarkerElement) _copiedObjects[inMarker.OutMarkerElement];

                        newInMarker.LinkToOutMarker(newOutMarker);
                        newOutMarker.LinkToInMarker(newInMarker);
                        _touched.Add(newOutMarker);
                        _touched.Add(newInMarker);
                    }
                }
            }

            // The history is called only when at least one link was recreated.
            if (_touched.Any())
            {
                _markerHistory.Touch(_touched.ToArray());
            }
        }

        public void Undo()
        {
            if (_touched.Any())
            {
                _markerHistory.RemoveMarker(_touched.ToArray());
            }
        }

        public void Redo()
        {
            if (_touched.Any())
            {
                _markerHistory.Touch(_touched.ToArray());
            }
        }
    }
}
