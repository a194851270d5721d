using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.RuntimeData
{
    /// <summary>
    /// A provider for runtime data
    /// </summary>
    public interface IRuntimeDataProvider : IId
    {
        /// <summary>
        /// Indicates whether the persistable data has changed since the last time
        /// <see cref="Persist"/> was called
        /// </summary>
        bool HasChanged { get; }

        /// <summary>
        /// Persists the stored persistable data into a byte array
        /// </summary>
        byte[] Persist();

        /// <summary>
        /// Restores the persistable data from the given byte array
        /// </summary>
        /// <param name="data">Byte array representation of the data to restore</param>
        void Restore(byte[] data);

        /// <summary>
        /// Returns a list of all known persistables
        /// </summary>
        IEnumerable<PersistableData> Persistables { get; }

        /// <summary>
        /// Sets a persistable value
        /// </summary>
        /// <param name="key">The key identifying the persistable value to set</param>
        /// <param name="value">The value being set</param>
        void SetPersistableValue(string key, object value);

        /// <summary>
        /// Gets a persistable value identified by the given key
        /// </summary>
        /// <param name="key">The key identifying the value to obtain</param>
        /// <returns>The requested value</returns>
        object GetPersistableValue(string key);
    }
}
