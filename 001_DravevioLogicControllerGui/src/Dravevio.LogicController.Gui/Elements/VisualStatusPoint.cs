/*
 * An out point that also carries a time value with change notification. CloneFrom copies the time
 * after the base state.
 */
using System;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
  public class VisualStatusPoint : VisualOutPoint, IVisualStatusConnectionPoint
  {
    private TimeSpan _time;

    public VisualStatusPoint(IStatusConnectionPoint point, string name, string shortName, IVisualRuntimeElement parent = null) : base(point, name, shortName, parent)
    {
    }

    public override void CloneFrom(IVisualConnectionPoint source)
    {
      base.CloneFrom(source);
      // The source must be a status point, otherwise this cast throws InvalidCastException.
      Time = ((IVisualStatusConnectionPoint)source).Time;
    }

    public TimeSpan Time
    {
      get { return _time; }
      set { Set(Time, value, theValue => _time = theValue); }
    }
  }
}
