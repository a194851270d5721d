using System.Collections.Generic;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Source provider for the actual data relating to ITS4 ComObjects
    /// </summary>
    public interface IComObjectSourceProvider
    {
        /// <summary>
        /// Returns all data from the provider
        /// </summary>
        IEnumerable<IComObject> All();

        /// <summary>
        /// Sets all temporary properties to their actual values.
        /// </summary>
        void CommitChanges();

        /// <summary>
        /// Returns the max count of object that can be used
        /// </summary>
        int MaxCount { get; }
    }
}
