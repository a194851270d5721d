/*
 * Forwards the element's input value to its web com object during Compute and remembers the last
 * sent raw value as hidden runtime data under ValueKey. Restoring only refills that remembered
 * value and sends nothing.
 */
using Dravevio.LogicController.Circuitry.Values;
using Dravevio.LogicController.RuntimeData;
using System.Collections.Generic;

namespace Dravevio.LogicController.Circuitry
{
    public class WebOutputComputer : IComputable, Dravevio.LogicController.RuntimeData.IRuntimeDataProvider
    {
        public const string ValueKey = "Value";

        private readonly WebOutputElement _element;
        private object _lastValue;
        private readonly RuntimeDataPersistenceHandler _persistHandler = new RuntimeDataPersistenceHandler();

        public WebOutputComputer(WebOutputElement element)
        {
            _element = element;
            // The type callback gives the runtime type of the datatype's minimum value.
            _persistHandler.RegisterNonUserVisible(ValueKey, (val, _) => _lastValue = val, () => _lastValue, () => Value.Min(element.DataType).GetType());
        }

        public void Compute()
        {
            var value = _element.In.Value;
            // Sends when a com object is linked and either SendAlways is set or the com object's
            // current Value differs from the input under the != comparison.
            if (MustBeProvided(value))
            {
                _element.ComObject.SendNewValue(value);

                _lastValue = value.TheValue;
                // Tells the persistence handler that the tracked last value changed after each
                // send.
                _persistHandler.TrackChanged();
            }
        }

        public void Reset(bool withTriggerChanged)
        {
            _persistHandler.ResetValues(withTriggerChanged);
        }

        private bool MustBeProvided(Value value)
        {
            return _element.ComObject != null && (SendAlways || _element.ComObject.Value != value);
        }

        public bool SendAlways { get; set; }

        public Id Id { get; set; }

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

        public IEnumerable<PersistableData> Persistables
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
