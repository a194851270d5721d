/*
 * Decides each cycle whether the OutElement's input value is sent to its com object and, when
 * cyclic sending is on, hands itself to a cyclic-sending handler that later calls SendLastValue. A
 * value is sent only if it is new and differs from the com object's value or the element writes
 * always, and, for numeric types written on change, only if it moves far enough from the bus value
 * by an absolute amount or a percentage. Each send stores the value as the last value and restarts
 * the cyclic timer. Init must supply the handler before any cyclic sending starts.
 */
using System;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.RuntimeData;

namespace Dravevio.LogicController.Circuitry
{
    public class OutElementComputer : IComputable, ICyclicSendingComputer
    {
        public const string ValueKey = "Value";
        private readonly OutElement _outElement;
        /// <summary>
        /// The most recently sent value, resent by SendLastValue; Reset leaves it in place.
        /// </summary>
        private Value _lastValue;
        private ICyclicSendingHandler _cyclicSendingHandler;

        public OutElement Element
        {
            get { return _outElement; }
        }

        public OutElementComputer(OutElement outElement)
        {
            _outElement = outElement;
        }

        public void Compute()
        {
            var value = _outElement.In.Value;
            // MustBeProvided is checked first, so the threshold checks only run when a com object
            // exists.
            if (MustBeProvided(value) && MustChangeSend())
            {
                _outElement.ComObject.SendNewValue(value);
                _lastValue = value;
                StartCyclicSending();
            }
        }

        public void Reset(bool withTriggerChanged)
        {
        }

        private bool MustChangeSend()
        {
            // Non-numeric elements and write-always elements skip the thresholds and send every
            // value that passed MustBeProvided.
            return  !_outElement.IsNumericOutElement || _outElement.WriteBehavior.Value == OutputWriteBehavior.WriteAlways
                ? true
                : _outElement.ChangeDefinedIn.Value == ChangeDefined.Relative
                    ? MustChangeSendRelative()
                    : MustChangeSendAbsolute();
        }

        private bool MustChangeSendRelative()
        {
            decimal newValue = _outElement.In.Value.As<decimal>();
            // A bus value that is still null counts as 0.
            decimal valueInBus = _outElement.ComObject.Value.OrDefault(Value.Create(0)).As<decimal>();

            // Both zero means no change; a non-zero value against a zero bus value always sends,
            // which also keeps the percentage below from dividing by zero.
            if (newValue == 0 && valueInBus == 0)
                return false;
            if (newValue != 0 && valueInBus == 0)
                return true;

            // Change as a percentage of the bus value, e.g. bus 50 and new 50.5 gives 0.5 × 100 /
            // 50 = 1 percent, which sends with Relative_1 but not with Relative_2.
            decimal percent = Math.Abs(newValue - valueInBus) * 100 / Math.Abs(valueInBus);
            return percent >= GetParameterValue(_outElement.ChangeValueRelative.Value);
        }

        private bool MustChangeSendAbsolute()
        {
            decimal newValue = _outElement.In.Value.As<decimal>();
            decimal valueInBus = _outElement.ComObject.Value.OrDefault(Value.Create(0)).As<decimal>();
            // The threshold is read by parsing the parameter value's string form, so it works for
            // any numeric parameter type.
            decimal limit = decimal.Parse(_outElement.ChangeValueAbsolute.Value.ToString());

            // E.g. limit 1 and bus 20: a new 20.5 differs by 0.5 and is not sent, a new 21 is; a
            // negative limit acts as its magnitude.
            return Math.Abs(newValue - valueInBus) >= Math.Abs(limit);
        }

        private bool MustBeProvided(Value value)
        {
            // No com object means nothing is sent; unless writing always, a value equal to the com
            // object's current one by != is also dropped, and otherwise only a value marked new is
            // sent.
            return _outElement.ComObject == null || !(SendAlways || _outElement.ComObject.Value != value)
                ? false
                : value.IsNew;
        }

        private decimal GetParameterValue(ChangeValueRelative relative)
        {
            // Maps each relative setting to its percentage threshold, from 0.1 to 20; any other
            // enum value throws.
            switch (relative)
            {
                case ChangeValueRelative.Relative_01:
                    return 0.1M;
                case ChangeValueRelative.Relative_02:
                    return 0.2M;
                case ChangeValueRelative.Relative_05:
                    return 0.5M;
                case ChangeValueRelative.Relative_1:
                    return 1;
                case ChangeValueRelative.Relative_2:
                    return 2;
                case ChangeValueRelative.Relative_3:
                    return 3;
                case ChangeValueRelative.Relative_4:
                    return 4;
                case ChangeValueRelative.Relative_5:
                    return 5;
                case ChangeValueRelative.Relative_6:
                    return 6;
                case ChangeValueRelative.Relative_7:
                    return 7;
                case ChangeValueRelative.Relative_8:
                    return 8;
                case ChangeValueRelative.Relative_9:
                    return 9;
                case ChangeValueRelative.Relative_10:
                    return 10;
                case ChangeValueRelative.Relative_11:
                    return 11;
                case ChangeValueRelative.Relative_12:
                    return 12;
                case ChangeValueRelative.Relative_13:
                    return 13;
                case ChangeValueRelative.Relative_14:
                    return 14;
                case ChangeValueRelative.Relative_15:
                    return 15;
                case ChangeValueRelative.Relative_16:
                    return 16;
                case ChangeValueRelative.Relative_17:
                    return 17;
                case ChangeValueRelative.Relative_18:
                    return 18;
                case ChangeValueRelative.Relative_19:
                    return 19;
                case ChangeValueRelative.Relative_20:
                    return 20;
                default:
                    throw new ArgumentOutOfRangeException("relative", relative, null);
            }
        }

        private bool SendAlways
        {
            get { return _outElement.WriteBehavior.Value == OutputWriteBehavior.WriteAlways; }
        }

        public TimeSpan Duration
        {
            get { return _outElement.CyclicTime.Value; }
        }

        public void SendLastValue()
        {
            _outElement.ComObject.SendNewValue(_lastValue);
        }

        public void StartCyclicSending()
        {
            // The timer starts only when cyclic sending is enabled, a value has been sent, and
            // Init has supplied a handler; it is started from the context clock's current time.
            if (_outElement.CyclicSending.Value && _lastValue != null && _cyclicSendingHandler != null)
                _cyclicSendingHandler.StartTimeToSend(this, _outElement.Context.DateTimeProvider.Now);
        }

        public void Init(ICyclicSendingHandler handler)
        {
            // The handler is kept only when cyclic sending is enabled, so StartCyclicSending does
            // nothing otherwise.
            if (_outElement.CyclicSending.Value)
                _cyclicSendingHandler = handler;
        }
    }
}
