/*
 * Turns the com object behind an InElement into the element's Out and TelegramReceived outputs
 * each cycle, and persists the com object's value under the key "Value". Compute reads the trigger
 * input, consumes the com object's NewValuePopulated flag once, derives Out from the com object
 * value or the configured initial value, and marks TelegramReceived new only when the toggle
 * flips. The persistence handler reads and writes the value through the com object itself, so
 * restored data flows back into the same object that Compute reads.
 */
using System;
using Dravevio.LogicController.RuntimeData;

namespace Dravevio.LogicController.Circuitry
{
    public class InElementComputer : IComputable, IRuntimeDataProvider
    {
        public const string ValueKey = "Value";
        private readonly InElement _inElement;
        /// <summary>
        /// Persistence goes through this handler only; HasChanged, Persist, Restore and the
        /// persistable accessors all delegate to it.
        /// </summary>
        private readonly RuntimeDataPersistenceHandler _persistHandler = new RuntimeDataPersistenceHandler();
        /// <summary>
        /// Remembers the previous telegram state so TelegramReceived is flagged new only when the
        /// received flag changes, not on every cycle.
        /// </summary>
        private readonly Toggle _telegramReceived = new Toggle();

        public InElementComputer(InElement inElement)
        {
            _inElement = inElement;

            // Registers the setter and getter on the com object plus a factory reporting the CLR
            // type of the data type's minimum value, which the handler uses as the stored value's
            // type.
            _persistHandler.Register(ValueKey,
                PassValueToComObject, ReadValueFromComObject, () => Value.Min(inElement.DataType).GetType());
        }

        private object ReadValueFromComObject()
        {
            // Yields null both when there is no com object and when it holds no Value wrapper.
            return _inElement.ComObject?.Value == null ? null : _inElement.ComObject.Value.TheValue;
        }

        private void PassValueToComObject(object value, bool triggerChanged)
        {
            if (_inElement.ComObject == null)
            {
                return;
            }

            if (triggerChanged)
            {
                // A change-triggering restore is pushed as a new value, so the next Compute sees
                // it like a received telegram.
                _inElement.ComObject.PopulateNewValue(Value.Create(value, _inElement.DataType));
            }
            else if (!_inElement.SetInitialValue.Value)
            {
                // if SIV is set the value must not be overwritten by persisted restore
                _inElement.ComObject.RestoreValue(Value.Create(value, _inElement.DataType));
            }
        }

        public void Compute()
        {
            // Input 0 is the read trigger; only a value that is new and true asks the com object
            // to request its value, so a true input that stays unchanged does not repeat the
            // request.
            var triggerValueRead = _inElement.Ins[0].Value;
            if (triggerValueRead != null && triggerValueRead.IsNew && triggerValueRead.As<bool>())
            {
                _inElement.ComObject?.TriggerRequestValue();
            }

            // The flag is captured and then cleared so each populated value is reported in exactly
            // one Compute; clearing before capturing would lose it.
            bool newValuePopulated = _inElement.ComObject != null && _inElement.ComObject.NewValuePopulated;
            if (_inElement.ComObject != null)
            {
                _inElement.ComObject.NewValuePopulated = false;
            }

            ComputeComObjectValue(newValuePopulated);
            bool toggled = _telegramReceived.Trigger(newValuePopulated);
            _inElement.TelegramReceived.Value = toggled
                ? Value.Create(newValuePopulated).AsNew()
                : Value.Create(newValuePopulated).AsOld();
            // Runs after Out is set so the handler compares the com object's value as of this
            // cycle.
            _persistHandler.TrackChanged();
        }

        public void Reset(bool withTriggerChanged)
        {
            // Clears both outputs, resets persisted values, and empties the com object with its
            // flag lowered so the next Compute reports no stale telegram.
            _inElement.Out.Value = null;
            _inElement.TelegramReceived.Value = null;
            _persistHandler.ResetValues(withTriggerChanged);
            If.NotNull(_inElement.ComObject, () =>
            {
                _inElement.ComObject.PopulateNewValue(null);
                _inElement.ComObject.NewValuePopulated = false;
            });
            _inElement.Reset();
        }

        private void ComputeComObjectValue(bool newValuePopulated)
        {
            bool hasComObjectValue = _inElement.ComObject != null && _inElement.ComObject.Value != null && _inElement.ComObject.Value.TheValue != null;
            bool hasComObjectWithoutValue = _inElement.ComObject != null && _inElement.ComObject.Value == null;
            // Whenever the com object carries no usable value, with or without SetInitialValue and
            // also when there is no com object, Out falls back to InitialValue converted to the
            // element's data type.
            bool valueHasBeenSet = !hasComObjectValue && hasComObjectWithoutValue && _inElement.SetInitialValue.Value;
            bool valueHasNotBeenSet = !(hasComObjectValue || valueHasBeenSet);

            if (hasComObjectValue)
            {
                // A clone is published so later changes to the com object's value do not alter
                // Out, and LastModified records the UTC time of the copy.
                _inElement.Out.Value = _inElement.ComObject.Value.Clone();
                _inElement.LastModified = DateTime.UtcNow;
            }
            else if (valueHasBeenSet)
            {
                _inElement.Out.Value = Value.Create(_inElement.InitialValue.Value, _inElement.DataType);
            }
            else if (valueHasNotBeenSet)
            {
                _inElement.Out.Value = Value.Create(_inElement.InitialValue.Value, _inElement.DataType);
            }
            // Unless a value arrived this cycle, Out is marked old so consumers that check IsNew
            // do not treat a repeated value as a change.
            if (!newValuePopulated)
            {
                _inElement.Out.Value.AsOld();
            }
        }

        public Id Id { get; set; }

        public bool HasChanged
        {
            get { return _persistHandler.HasChanged; }
        }

        public bool TelegramReceivedToggled
        {
            // Asks the toggle with the flag Compute would consume next, giving the same answer
            // Compute's Trigger call would.
            get { return _telegramReceived.WouldToggle(_inElement.ComObject != null && _inElement.ComObject.NewValuePopulated); }
        }

        public byte[] Persist()
        {
            return _persistHandler.Persist();
        }

        public void Restore(byte[] data)
        {
            _persistHandler.Restore(data);
        }

        public System.Collections.Generic.IEnumerable<PersistableData> Persistables { get { return _persistHandler.Persistables; } }

        public void SetPersistableValue(string key, object value)
        {
            _persistHandler.SetValue(key, value);
        }

        public object GetPersistableValue(string key)
        {
            return _persistHandler.GetValue(key);
        }

        /// <summary>
        /// In-elements never ask for time-based recalculation; they change only through Compute.
        /// </summary>
        public bool RequiresRecalculation(DateTime now)
        {
            return false;
        }
    }
}
