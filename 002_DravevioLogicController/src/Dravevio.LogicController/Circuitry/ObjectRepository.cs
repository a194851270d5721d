/*
 * Stores layout objects in a dictionary keyed by Id and offers lookup, filtering and rollback
 * through snapshots. A snapshot copies the map from id to object and takes nested snapshots of
 * every item that can snapshot itself. Calling Apply keeps the changes, while disposing without
 * Apply puts the copied map back. Objects are not copied, so their own state returns only through
 * the nested snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Holds the objects of a layout (elements and links) by their <see cref="Id"/>
    /// </summary>
    public class ObjectRepository : IObjectRepository
    {
        private Dictionary<Id, IId> _items = new Dictionary<Id, IId>();

        private class Snapshot : ISnapshot
        {
            private readonly ObjectRepository _repository;
            private readonly Dictionary<Id, IId> _before;
            private readonly List<ISnapshot> _nestedSnapshots;
            private bool _applied;

            public Snapshot(ObjectRepository repository)
            {
                _repository = repository;
                _before = new Dictionary<Id, IId>(repository._items);
                _nestedSnapshots = _before.Values.OfType<ICanSnapshots>().Select(item => item.TakeSnapshot()).ToList();
            }

            public void Apply()
            {
                _applied = true;
                _nestedSnapshots.ForEach(snapshot => snapshot.Apply());
            }

            public void Dispose()
            {
                if (!_applied)
                {
                    _repository._items = _before;
                }
                _nestedSnapshots.ForEach(snapshot => snapshot.Dispose());
            }
        }

        public T Lookup<T>(Id id) where T : IId
        {
            // Throws KeyNotFoundException for an unknown id and InvalidCastException when the item
            // is not a T.
            return (T)_items[id];
        }

        public IEnumerable<T> Lookup<T>(IEnumerable<Id> ids) where T : IId
        {
            // ToList runs the lookups at once, so a missing id throws here rather than during
            // later enumeration.
            return ids.Select(Lookup<T>).ToList();
        }

        public bool TryLookup<T>(Id id, out T value) where T : IId
        {
            IId item;
            // The null check comes first because Dictionary.TryGetValue throws on a null key. An
            // item of the wrong type counts as not found.
            if (!ReferenceEquals(id, null) && _items.TryGetValue(id, out item) && item is T)
            {
                value = (T)item;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Add<T>(T value) where T : IId
        {
            // An object whose id is already present replaces the earlier one.
            _items[value.Id] = value;
        }

        public void Remove(Id id)
        {
            _items.Remove(id);
        }

        public IEnumerable<T> GetAll<T>(Predicate<T> filter = null)
        {
            // ToList returns a copy, so callers may add or remove objects while enumerating the
            // result.
            return _items.Values.OfType<T>().Where(item => filter == null || filter(item)).ToList();
        }

        public T Get<T>(Predicate<T> filter = null)
        {
            return _items.Values.OfType<T>().FirstOrDefault(item => filter == null || filter(item));
        }

        public bool Contains(Id id)
        {
            return _items.ContainsKey(id);
        }

        public IEnumerable<IId> GetAll()
        {
            return _items.Values.ToList();
        }

        public void AddRange<T>(IEnumerable<T> items) where T : IId
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public ISnapshot TakeSnapshot()
        {
            return new Snapshot(this);
        }
    }
}
