/*
 * Visual wrapper for the output side of a runtime IOutPoint, exposing its link ids, its value and
 * whether its visibility can be edited. Writes go through Set, which receives the old value, the
 * new value, an action that applies the change to the runtime point, and the property name.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;
using Ets.Sdk.Devices.ApplicationProgram.ComObjects;

namespace Dravevio.LogicController.Gui.Elements
{
    public class VisualOutPoint : VisualConnectionPoint, IVisualOutPoint
    {
        #region constructors

        public VisualOutPoint(IOutPoint outPoint, string name, string shortName, IVisualRuntimeElement parent = null)
            : base(outPoint, name, shortName, parent)
        {
        }


        #endregion

        public List<Id> LinkIds
        {
            get { return Point<IOutPoint>().LinkIds; }
        }

        public IOutPoint RuntimeOut { get { return Point<IOutPoint>(); } }
         
        public virtual object Value
        {
            // A missing runtime value reads as null; otherwise the wrapped TheValue is unwrapped.
            get { return Point<IOutPoint>().Value == null ? null : Point<IOutPoint>().Value.TheValue; }

            set
            {
                Set(Point<IOutPoint>().Value == null ? null : Point<IOutPoint>().Value.TheValue, value,
                    (theValue) => { Point<IConnectionPoint>().Value = LogicController.Value.Create(theValue, DataType); },
                    null, "Value");
            }
        }

        public bool CanEditVisibility
        {
            get { return Point<IConnectionPoint>().CanEditVisibility; }
            set
            {
                Set(Point<IConnectionPoint>().CanEditVisibility, value,
                    (canEditVisibility) => { Point<IConnectionPoint>().CanEditVisibility = canEditVisibility; },
                    null, "CanEditVisibility");
                // Turning the flag off also clears the value to null; this runs after the flag
                // itself has been changed.
                if (!value) Value = null;
            }
        }
    }
}
