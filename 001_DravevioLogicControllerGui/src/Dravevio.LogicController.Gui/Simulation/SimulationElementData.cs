/*
 * Wraps one persistable value of a runtime element, chosen by key, so it can be viewed and edited
 * during simulation. Value reads and writes through the element, and StringValue converts through
 * ValueConverter using the stored type. Calculated sets ValueChanged by comparing the current
 * value with the one seen last time.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using System.Linq.Expressions;
    using Dravevio.LogicController.RuntimeData;
    using Properties;

    public class SimulationElementData : NotificationObject
    {
        private readonly IRuntimeDataProvider _element;
        private readonly string _key;
        private readonly Type _type;
        private object _lastValue;
        private bool _valueChanged;

        public SimulationElementData(IRuntimeDataProvider element, string key, Type type)
        {
            _element = element;
            _key = key;
            _type = type;
            _lastValue = Value;
        }

        public string Name
        {
            // The resource key is the element's type name followed by the key, so type Timer with
            // key Delay looks up TimerDelay; a missing resource gives null.
            get { return PersistedDataText.ResourceManager.GetString(string.Format("{0}{1}", _element.GetType().Name, _key)); }
        }

        public IRuntimeDataProvider Element
        {
            get { return _element; }
        }

        public void NotCalculated()
        {
            ValueChanged = false;
        }

        public void Calculated()
        {
            var newValue = Value;
            // object.Equals compares boxed values by content, so a boxed 5 equals a newly boxed 5.
            ValueChanged = !Equals(_lastValue, newValue);
            _lastValue = newValue;
        }

        public bool ValueChanged
        {
            get { return _valueChanged; }
            set
            {
                Set(ValueChanged, value, changed =>
                {
                    _valueChanged = changed;
                }, propertyName:"ValueChanged");

                if(ValueChanged)
                {
                    OnPropertyChanged(() => Value);
                    OnPropertyChanged(() => StringValue);
                }
            }
        }

        public object Value
        {
            get { return _element.GetPersistableValue(_key); }
            set
            {
                if(value == null ) throw new ArgumentException(ErrorText.ValueMustNotBeEmpty);
                _element.SetPersistableValue(_key, value);
                OnPropertyChanged(() => Value);
            }
        }

        public string StringValue
        {
            get { return Converter.ValueConverter.ToString(Value); }
            set
            {
                // Empty or not-applicable text converts to null, which the Value setter rejects
                // with ArgumentException.
                Value = Converter.ValueConverter.FromString(value, _type);
                OnPropertyChanged(() => StringValue);
            }
        }

        public void Reset()
        {
            // Unlike a connection point reset, the baseline becomes the current value, so only
            // changes made afterwards count.
            _lastValue = Value;
            ValueChanged = false;
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => StringValue);
        }
    }
}
