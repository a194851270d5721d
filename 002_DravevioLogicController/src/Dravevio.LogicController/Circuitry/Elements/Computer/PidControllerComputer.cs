/*
 * Runs one PID control step per Compute call: the deviation of the actual value from the setpoint
 * feeds proportional, integral and derivative terms chosen by the element's type flags. The sum is
 * bounded with optional anti-windup, clamped to the output datatype's range and written to the
 * output point. Elapsed time from a TickCountSpan scales the integral and derivative terms. The
 * integral sum, last deviation and last output carry over between calls; only the integral sum is
 * persisted, and Reset clears all three.
 */
using System;
using Dravevio.LogicController.Circuitry.Values;
using Dravevio.LogicController.Extensions;


namespace Dravevio.LogicController.Circuitry
{
    public class PidControllerComputer : IComputable, Dravevio.LogicController.RuntimeData.IRuntimeDataProvider, IId
    {
        public const string ValueKey = "IntegralValue";
        private static readonly Value _unlinkedDefault = Value.Create(0.0);
        /// <summary>
        /// Output changes smaller than this are suppressed: a new control value within 0.01 of the
        /// last one sent is replaced by it and marked old.
        /// </summary>
        private const double Epsilon = 0.01;
        private readonly PidControllerElement _element;
        private double _lastOutValue;
        private double _lastIntegralValue;
        private double _lastDeviation;
        private readonly ConnectionPointValueProvider _pointValue;
        private readonly TickCountSpan _span;
        private Datatype? _currentOutDatatype;

        public Datatype CurrentOutDatatype
        {
            get
            {
                if (!_currentOutDatatype.HasValue)
                    _currentOutDatatype = Element.Out.IsLinked
                        ? Element.Context.DatapointTypeManager.GetCurrentFor(Element.Out).Type.AsDataType()
                        : Datatype.FourByteFloat;
                return _currentOutDatatype.Value;
            }
        }

        private readonly Dravevio.LogicController.RuntimeData.RuntimeDataPersistenceHandler _persistHandler = new Dravevio.LogicController.RuntimeData.RuntimeDataPersistenceHandler();

        public PidControllerComputer(PidControllerElement element)
        {
            _element = element;
            _pointValue = new ConnectionPointValueProvider(element);
            _span = new TickCountSpan(_element.Context.DateTimeProvider);

            // Only the integral sum is persisted under ValueKey; restoring sets it directly, so
            // the next step integrates onto the stored value.
            _persistHandler.Register(ValueKey, (val, _) => _lastIntegralValue = (double)val, () => _lastIntegralValue);
        }

        public PidControllerElement Element
        {
            get { return _element; }
        }

        public void Compute()
        {
            // Without both setpoint and actual value, the output gets the datatype default marked
            // old, and no controller state is updated.
            if (!_element.Setpoint.IsLinked || !_element.ActualValue.IsLinked)
            {
                _pointValue.Set(_element.Out, Value.GetDefault(CurrentOutDatatype).AsOld());
                return;
            }

            // Elapsed seconds, e.g. 500 ms gives 0.5; a value of zero disables the integral and
            // derivative terms for this step.
            var cycleTime = _span.MillisecondsSionceLastCall()/1000.0;
            // Positive when the actual value is below the setpoint: setpoint 22 and actual 20 give
            // deviation 2, and with coefficient 1 the proportional term is 2.
            var deviation = _pointValue.Get(Element.Setpoint).As<double>() - _pointValue.Get(Element.ActualValue, _unlinkedDefault).As<double>();
            var proportionalValue = deviation*_pointValue.Get(Element.PropportionalCoefficient, _unlinkedDefault).As<double>();
            var integralValue = IntegralValue(deviation, cycleTime);
            var derivativeValue = DerivativeValue(cycleTime, deviation);
            var actInegralValue = integralValue;
            var controlValue = ControlValue(proportionalValue, ref actInegralValue, derivativeValue);
            var outState = false;
            // With the last output at 10.0, a new value of 10.005 stays 10.0 and is sent as old;
            // 10.02 becomes the new output and is sent as new.
            if (Math.Abs(controlValue - _lastOutValue) < Epsilon)
            {
                controlValue = _lastOutValue;
            }
            else
            {
                _lastOutValue = controlValue;
                outState = true;
            }

            _pointValue.Set(_element.Out, AdjustTypeLimits(controlValue, outState));
            // Stored only after the terms are computed, because DerivativeValue and IntegralValue
            // read the previous step's values; the integral stored is the one ControlValue may
            // have reduced.
            _lastDeviation = deviation;
            _lastIntegralValue = actInegralValue;
        }

        private double ControlValue(double proportionalValue, ref double integralValue, double derivativeValue)
        {
            var res = proportionalValue + integralValue + derivativeValue;
            if (Element.AntiWindUp.Value && res > Element.UpperLimit.Value)
            {
                if (integralValue > 0)
                {
                    var reduceValue = Math.Min(integralValue, Math.Abs(res - Element.UpperLimit.Value)); //prevent very small reducements (reduce only to value to meet upper limit)
                    integralValue = integralValue - reduceValue;
                    return ControlValue(proportionalValue, ref integralValue, derivativeValue);
                }
                res = Element.UpperLimit.Value;
            }

            if (Element.AntiWindUp.Value && res < Element.LowerLimit.Value)
            {
                if (integralValue < 0)
                {
                    var amplyValue = Math.Min(Math.Abs(integralValue), Math.Abs(res - Element.LowerLimit.Value)); //prevent very small amplifications (amplify only to value to meet lower limit)
                    integralValue = integralValue + amplyValue;
                    return ControlValue(proportionalValue, ref integralValue, derivativeValue);
                }
                res = Element.LowerLimit.Value;
            }
            return res;
        }

        /// <summary>
        /// Only for types with the PD flag: the change in deviation per second times the derivative
        /// time, e.g. deviation 1 then 2 over 0.5 s with time 1 gives 2.
        /// </summary>
        private double DerivativeValue(double cycleTime, double deviation)
        {
            if (Element.Type.Value.HasFlag(PidControllerType.PD) && cycleTime > 0)
            {
                var derivativeValue = _pointValue.Get(Element.DerivativeTime, _unlinkedDefault).As<double>();
                return (deviation - _lastDeviation)/cycleTime*derivativeValue;
            }
            return 0;
        }

        private double IntegralValue(double deviation, double cycleTime)
        {
            // A true Reset input, a type without the PI flag or zero elapsed time yields 0, which
            // Compute then stores, so the integral restarts from zero.
            if (!_pointValue.Get(_element.Reset).As<bool>() && Element.Type.Value.HasFlag(PidControllerType.PI) && cycleTime > 0)
            {
                var time = _pointValue.Get(Element.IntegralTime, _unlinkedDefault).As<double>();
                if (Math.Abs(time) < Double.Epsilon)
                    return Double.MaxValue;
                // Adds deviation times seconds divided by integral time: deviation 2 over 0.5 s
                // with time 60 adds about 0.0167 to the stored sum.
                return _lastIntegralValue + deviation*cycleTime/time;
            }
            return 0;
        }

        public void Reset(bool withTrigger)
        {

            _currentOutDatatype = null;

            // "tmp vars" => integrated value between PID-cycles
            _lastDeviation = 0;
            _lastIntegralValue = 0;
            _lastOutValue = 0;
            _element.Out.Value = null;

            _persistHandler.ResetValues(withTrigger);
            _span.Reset();
        }

        /// <summary>
        /// Clamps to the output datatype's min and max, both converted to double, before casting;
        /// the result is marked new only when Compute saw a real change.
        /// </summary>
        private Value AdjustTypeLimits(double value, bool outState)
        {
            var min = (double)Convert.ChangeType(Value.Min(CurrentOutDatatype), typeof(double));
            var max = (double)Convert.ChangeType(Value.Max(CurrentOutDatatype), typeof(double));
            Value val = Value.Cast(Math.Max(Math.Min(value, max), min), CurrentOutDatatype);
            if (!outState)
                return val.AsOld();
            return val.AsNew();
        }

        public Id Id {
            get;
            set;
        }

        public bool HasChanged
        {
            get { return _persistHandler.HasChanged; }
        }

        public byte[] Persist()
        {
            return _persistHandler.Persist();
        }

        public void Restore(byte[] data)
        {
            _persistHandler.Restore(data);
        }

        public System.Collections.Generic.IEnumerable<Dravevio.LogicController.RuntimeData.PersistableData> Persistables
        {
            get { return _persistHandler.Persistables; }
        }

        public void SetPersistableValue(string key, object value)
        {
            _persistHandler.SetValue(key, value);
        }


        public object GetPersistableValue(string key)
        {
            return _persistHandler.GetValue(key);
        }
    }
}
