/*
 * Gives elements whose computers keep runtime data the IRuntimeDataProvider interface by
 * forwarding each member to the computer that Bind created.
 */
using System.Collections.Generic;
using Dravevio.LogicController.RuntimeData;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// An element whose computer keeps runtime data (counter values, states, remaining times) that survives a restart
    /// </summary>
    public abstract class RuntimeDataElementBase : ElementBase, IRuntimeDataProvider
    {
        protected RuntimeDataElementBase(string name, Id id)
            : base(name, id)
        {
        }

        /// <summary>
        /// GetComputer returns null until Bind has run, so every member below throws before
        /// binding. A subclass whose CreateComputer returns something that is not an
        /// IRuntimeDataProvider makes this cast throw.
        /// </summary>
        private IRuntimeDataProvider Data
        {
            get { return (IRuntimeDataProvider)GetComputer(); }
        }

        public bool HasChanged
        {
            get { return Data.HasChanged; }
        }

        public byte[] Persist()
        {
            return Data.Persist();
        }

        public void Restore(byte[] data)
        {
            Data.Restore(data);
        }

        public IEnumerable<PersistableData> Persistables
        {
            get { return Data.Persistables; }
        }

        public void SetPersistableValue(string key, object value)
        {
            Data.SetPersistableValue(key, value);
        }

        public object GetPersistableValue(string key)
        {
            return Data.GetPersistableValue(key);
        }
    }
}
