using System.Collections.Generic;
using Dravevio.LogicController.RuntimeData;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// A computer whose runtime data is kept by a <see cref="RuntimeDataPersistenceHandler"/>
    /// </summary>
    public abstract class RuntimeDataComputer : IComputable, IRuntimeDataProvider
    {
        private readonly RuntimeDataPersistenceHandler _persistHandler = new RuntimeDataPersistenceHandler();

        protected RuntimeDataPersistenceHandler PersistHandler
        {
            get { return _persistHandler; }
        }

        public abstract void Compute();

        public abstract void Reset(bool withTriggerChanged);

        /// <summary>
        /// True if the point got a new value that is set (true or not zero)
        /// </summary>
        protected static bool IsNewAndSet(IInPoint point)
        {
            return point.Value != null && point.Value.IsNew && point.Value.As<double>() != 0;
        }

        /// <summary>
        /// Sets the value of an out point; it is new only if it differs from the one before
        /// </summary>
        protected static void SetOut(IOutPoint point, Value value)
        {
            point.Value = point.InternalGetValue == value ? value.AsOld() : value.AsNew();
        }

        /// <summary>
        /// The out point keeps its value, which is no longer new
        /// </summary>
        protected static void KeepOut(IOutPoint point)
        {
            if (point.InternalGetValue != null)
            {
                point.InternalGetValue.AsOld();
            }
        }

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
