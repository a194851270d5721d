using System;
using System.Collections.Generic;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// A repository for all objects specified by <see cref="IId"/>
    /// </summary>
    public interface IObjectRepository
    {
        /// <summary>
        /// Lookup, TryLookup and Add are constrained to IId, while the filtered GetAll and Get
        /// accept any type; their filter defaults to null.
        /// </summary>
        T Lookup<T>(Id id) where T : IId;
        IEnumerable<T> Lookup<T>(IEnumerable<Id> ids) where T : IId;
        /// <summary>
        /// Reports through its return value whether the id was found, so check it before using
        /// value.
        /// </summary>
        bool TryLookup<T>(Id id, out T value) where T : IId;
        void Add<T>(T value) where T : IId;
        void Remove(Id id);
        IEnumerable<T> GetAll<T>(Predicate<T> filter = null);
        T Get<T>(Predicate<T> filter = null);

        bool Contains(Id id);
        IEnumerable<IId> GetAll();

        /// <summary>
        /// Adds a range of <see cref="IId"/> instances to the repository
        /// </summary>
        /// <param name="items"> The instances that shall be added to the repository</param>
        void AddRange<T>(IEnumerable<T> items) where T : IId;

        /// <summary>
        /// Makes a snapshot of all <see cref="IId"/> instances that have the <see cref="ICanSnapshots"/> interface implemented
        /// </summary>
        ISnapshot TakeSnapshot();
    }
}
