/*
 * Counts new set values on the trigger in and gives the count on the value out, in the out's
 * datatype. A new set reset in takes precedence and sets the count to zero. The count is runtime
 * data registered under ValueKey, so it is persisted and restored, and a change is tracked only
 * when the count really moves.
 */
using System;
using Dravevio.LogicController.Circuitry.Values;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    public class CounterComputer : RuntimeDataComputer
    {
        public const string ValueKey = "Value";
        private readonly CounterElement _element;
        private readonly ConnectionPointValueProvider _pointValue;
        private double _count;

        public CounterComputer(CounterElement element)
        {
            _element = element;
            _pointValue = new ConnectionPointValueProvider(element);
            PersistHandler.Register(ValueKey, (value, _) => _count = (double)value, () => _count);
        }

        /// <summary>
        /// The datatype of the value out point; unsigned while not given
        /// </summary>
        private Datatype ValueDatatype
        {
            get
            {
                var datatype = _element.Context.DatapointTypeManager.GetCurrentFor(_element.Value).Type.AsDataType();
                return datatype == Datatype.Any ? Datatype.FourByteUnsigned : datatype;
            }
        }

        public override void Compute()
        {
            var overflow = false;
            var count = _count;

            if (IsNewAndSet(_element.Reset))
            {
                count = 0;
            }
            else if (IsNewAndSet(_element.Trigger))
            {
                // without threshold the counter overflows at the end of its datatype's range
                var threshold = _pointValue.Get(_element.Threshold, Value.Create(Value.Max(ValueDatatype))).As<double>();
                // Reaching the threshold wraps to zero and sets the overflow out for this
                // computation only: with threshold 3, the third trigger gives 0 and overflow true.
                count++;
                if (count >= threshold)
                {
                    count = 0;
                    overflow = true;
                }
            }

            if (Math.Abs(count - _count) > double.Epsilon)
            {
                _count = count;
                PersistHandler.TrackChanged();
            }

            SetOut(_element.Overflow, Value.Create(overflow));
            SetOut(_element.Value, Value.Cast(_count, ValueDatatype));
        }

        /// <summary>
        /// Resets the persisted values and clears both outs.
        /// </summary>
        public override void Reset(bool withTriggerChanged)
        {
            PersistHandler.ResetValues(withTriggerChanged);
            _element.Overflow.Value = null;
            _element.Value.Value = null;
        }
    }
}
