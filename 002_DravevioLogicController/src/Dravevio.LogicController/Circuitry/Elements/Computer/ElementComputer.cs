using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry.Values;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// What the computers of the logic elements share: the values of the points, the datatype of an out
    /// and passing on whether a value is new (only what came from new in values is new)
    /// </summary>
    public abstract class ElementComputer : IComputable
    {
        protected ElementComputer(IElement element)
        {
            Element = element;
            Points = new ConnectionPointValueProvider(element);
        }

        public IElement Element { get; private set; }

        protected ConnectionPointValueProvider Points { get; private set; }

        public abstract void Compute();

        public virtual void Reset(bool withTriggerChanged)
        {
            Element.Outs.Foreach(point => point.Value = null);
        }

        /// <summary>
        /// True when one of the linked ins got a new value
        /// </summary>
        protected static bool HasNewValue(IEnumerable<IInPoint> ins)
        {
            return ins.Any(point => point.IsLinked && point.Value != null && point.Value.IsNew);
        }

        protected void Set(IOutPoint point, Value value, bool isNew)
        {
            Points.Set(point, isNew ? value.AsNew() : value.AsOld());
        }

        /// <summary>
        /// The out keeps its value and does not pass it on again
        /// </summary>
        protected void Keep(IOutPoint point)
        {
            Set(point, point.InternalGetValue ?? Value.GetDefault(DatatypeOf(point)), false);
        }

        protected Datatype DatatypeOf(IConnectionPoint point)
        {
            return Element.Context.DatapointTypeManager.GetCurrentFor(point).Type.AsDataType();
        }

        /// <summary>
        /// Brings a computed number into the current datatype of the out, limited to the datatype's range
        /// </summary>
        /// <returns>false when the number did not fit and was limited</returns>
        protected bool Fit(double number, IOutPoint point, out Value value)
        {
            var dataType = DatatypeOf(point);
            var min = Value.Min(dataType);
            var rounded = dataType.IsInteger() ? Math.Round(number, MidpointRounding.AwayFromZero) : number;
            var limited = min == null ? rounded : Math.Max(Math.Min(rounded, Convert.ToDouble(Value.Max(dataType))), Convert.ToDouble(min));
            value = Value.Cast(limited, dataType);
            return limited == rounded;
        }
    }
}
