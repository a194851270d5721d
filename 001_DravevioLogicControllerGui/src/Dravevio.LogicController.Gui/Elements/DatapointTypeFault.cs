/*
 * Validators that compare a value with a bound and return the sign of `CompareTo`: negative, zero
 * or positive.
 */
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    public class PointValueValidaqtor<T> : IValidateValue<T> where T : System.IComparable<T>
    {
        readonly IVisualConnectionPoint _point;
        readonly T _limit;
        readonly bool _compareToMax;

        public PointValueValidaqtor(IVisualConnectionPoint point, T limit, bool compareToMax)
        {
            _point = point;
            _limit = limit;
            _compareToMax = compareToMax;
        }

        /// <summary>
        /// For a concrete datatype, the bound is that type's max or min and `_limit` is unused. For
        /// example, with `compareToMax` set and a value above the type's max, the result is
        /// positive. Only a point typed `Any` falls back to `_limit`.
        /// </summary>
        public int ValueCheck(T val)
        {
            if(_point.CurrentDataType != Datatype.Any)
            {
                if(_compareToMax)
                    return val.CompareTo((T)Value.Max(_point.CurrentDataType));
                else
                {
                    return val.CompareTo((T)Value.Min(_point.CurrentDataType));
                }
            }
            return val.CompareTo(_limit);
        }
    }

    public class ValueValidator<T> : IValidateValue<T> where T: System.IComparable<T>
    {
        readonly System.Func<object> _getCompareValue;

        public ValueValidator(System.Func<object> getCompareValue)
        {
            _getCompareValue = getCompareValue;
        }

        /// <summary>
        /// The compare value is fetched again on each call and cast to `T`; a boxed value of
        /// another type makes the cast throw `InvalidCastException`.
        /// </summary>
        public int ValueCheck(T val)
        {
            var compValue = (T)_getCompareValue();
            return val.CompareTo(compValue);
        }
    }

    /// <summary>
    /// Always reports equality, so every string passes.
    /// </summary>
    public class DummyValidator : IValidateValue<string>
    {
        public int ValueCheck(string val)
        {
            return 0;
        }
    }
}
