/*
 * Moves a web-supplied value from the element's com object to its output point on each Compute and
 * makes that value persistable under ValueKey. For persistence, reading takes the com object's
 * current raw value. Restoring writes the value back, either as a newly populated value or as a
 * quiet restore, depending on the trigger flag.
 */
using Dravevio.LogicController.Circuitry.Values;
using Dravevio.LogicController.RuntimeData;


namespace Dravevio.LogicController.Circuitry
{
    public class WebInputComputer : IComputable, Dravevio.LogicController.RuntimeData.IRuntimeDataProvider
    {
        public const string ValueKey = "Value";

        private readonly WebInputElement _element;
        private readonly RuntimeDataPersistenceHandler _persistHandler = new RuntimeDataPersistenceHandler();

        public WebInputComputer(WebInputElement element)
        {
            _element = element;
            // The type callback gives the persisted value's type as the runtime type of the
            // datatype's minimum value.
            _persistHandler.Register(ValueKey, PassValueToComObject, ReadcValueFromComObject, () => Value.Min(element.DataType).GetType());
        }

        private object ReadcValueFromComObject()
        {
            return _element.ComObject != null && _element.ComObject.Value != null ? _element.ComObject.Value.TheValue : (object) null;
        }

        /// <summary>
        /// With triggerChanged the value is populated as new; otherwise it is only restored.
        /// Nothing happens while no com object is linked.
        /// </summary>
        private void PassValueToComObject(object value, bool triggerChanged)
        {
            if (_element.ComObject != null)
            {
                if (triggerChanged)
                    _element.ComObject.PopulateNewValue(Value.Create(value, _element.DataType));
                else
                    _element.ComObject.RestoreValue(Value.Create(value, _element.DataType));
            }
        }

        public WebInputElement Element
        {
            get { return _element; }
        }

        /// <summary>
        /// Clears the com object's new-value flag and copies a clone of its value to the output, or
        /// the datatype default when there is none. The com object's value is then passed to AsOld.
        /// </summary>
        public void Compute()
        {
            If.NotNull(_element.ComObject, () => _element.ComObject.NewValuePopulated = false);
            _element.Out.Value = _element.ComObject != null && _element.ComObject.Value != null ? _element.ComObject.Value.Clone() : Value.GetDefault(_element.DataType);
            If.NotNull(_element.ComObject?.Value, () => _element.ComObject.Value.AsOld());
        }

        public void Reset(bool withTriggerChanged)
        {
            _persistHandler.ResetValues(withTriggerChanged);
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
