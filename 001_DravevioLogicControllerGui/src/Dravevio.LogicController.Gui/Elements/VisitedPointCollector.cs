/*
 * Records connection points by Id to detect revisits. Visit returns true for an Id already seen
 * and stores a point only on its first visit.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
  internal class VisitedPointCollector
  {
    private readonly Dictionary<Id, IVisualConnectionPoint> _aleadyVisited = new Dictionary<Id, IVisualConnectionPoint>(100);

    public bool Visit(IVisualConnectionPoint point)
    {
      var result = _aleadyVisited.ContainsKey(point.Id);
      if (!result)
      {
        _aleadyVisited.Add(point.Id, point);
      }

      return result;
    }

    public IEnumerable<IVisualConnectionPoint> AllVisited
    {
      get { return _aleadyVisited.Values; }
    }
  }
}
