/*
 * Exposes one connection point's value to the UI during simulation and flags, after each engine
 * calculation, whether that value changed or is new. Calculated compares the getter's current
 * value with the last one seen, and NotCalculated clears both flags. Either flag's setter pushes
 * Value and StringValue notifications so bindings refresh. The inversion flag is read again on
 * every Value access.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using System.Linq.Expressions;

    public class SimulationConnectionPointData : NotificationObject
    {
        private readonly Func<bool> _isInverted;
        private readonly Func<Value> _valueGetter;
        private Value _lastValue;
        private bool _valueChanged;
        private bool _isNewValue;

        protected Func<Value> ValueGetter
        {
            get { return _valueGetter; }
        }

        protected Value LastValue
        {
            get { return _lastValue; }
        }

        /// <summary>
        /// Fixed at 20; assignments are ignored.
        /// </summary>
        public double RelY
        {
            get { return 20; }
            set{ }
        }

        public SimulationConnectionPointData(Func<bool> isInverted, Func<Value> valueGetter)
        {
            _isInverted = isInverted;
            _valueGetter = valueGetter;
            // Seeding the baseline here means the first Calculated reports a change only if the
            // value differs from the one seen at construction.
            _lastValue = valueGetter();
        }

        public void NotCalculated()
        {
            ValueChanged = false;
            IsNewValue = false;
        }

        public void Calculated()
        {
            var current = _valueGetter();
            // The static Equals handles a null on either side.
            ValueChanged = !Equals(_lastValue, current);
            If.NotNull(current, () => IsNewValue = current.IsNew);
            _lastValue = current;
        }

        public bool IsNewValue
        {
            get { return _isNewValue; }
            set
            {
                if(!Equals(_isNewValue,value))
                {
                    _isNewValue = value;
                    OnPropertyChanged("IsNewValue");
                    EventValueChanged();
                }
                else
                {
                    // A flag that stays true still refreshes Value and StringValue, so consecutive
                    // changed cycles keep the display current.
                    if(value) EventValueChanged();
                }
            }
        }

        public bool ValueChanged
        {
            get { return _valueChanged; }
            set
            {
                if(!Equals(_valueChanged, value))
                {
                    _valueChanged = value;
                    OnPropertyChanged("ValueChanged");
                    EventValueChanged();
                }
                else
                {
                    if(value) EventValueChanged();
                }
            }
        }

        private void EventValueChanged()
        {
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => StringValue);
        }

        public string StringValue
        {
            get{ return Converter.ValueConverter.ToString(Value); }
        }

        public virtual object Value 
        { 
            get
            {
                var value = (_isInverted() ? GetInvertedValue() : _valueGetter());
                if(value == null) return null;
                return value.TheValue;
            }
        }

        private Value GetInvertedValue()
        {
            var value = _valueGetter();
            if(value == null) return null;
            return value.Inverted();
        }

        public void Reset()
        {
            // With the baseline null, the next Calculated reports a change for any non-null value,
            // because Equals(null, current) is then false.
            _lastValue = null;
            ValueChanged = false;
            EventValueChanged();
        }
    }
}
