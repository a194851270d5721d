/*
 * Assigns sequential ushort indexes to keys and serializes or reads the resulting table. The
 * parameterless constructor starts an empty mapping for Get(T), HasAny and Write. The reader
 * constructor loads a table for Get(ushort) and Dump.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Download
{
    public class UShortMapper<T>
    {
        private readonly Dictionary<T, ushort> _mappings;
        private readonly T[] _byIndex;
        private ushort _next;

        public UShortMapper()
        {
            _mappings = new Dictionary<T, ushort>(2000);
        }

        public UShortMapper(IBinaryReader reader)
        {
            var temp = new List<T>();
            // Reads a ushort count and then that many keys, so a key's position becomes its index.
            Enumerable.Range(0, reader.Read<ushort>()).Foreach(_ => temp.Add(ReadKey(reader)));
            _byIndex = temp.ToArray();
        }

        public virtual ushort Get(T forThis)
        {
            ushort index;
            // The first request for a key assigns the next free index and repeats return it.
            // Get(a) gives 0, Get(b) gives 1, and Get(a) again gives 0.
            if (!_mappings.TryGetValue(forThis, out index))
            {
                index = _next++;
                _mappings.Add(forThis, index);
            }
            return index;
        }

        public virtual T Get(ushort forThis)
        {
            return _byIndex[forThis];
        }

        public bool HasAny => _mappings.Count > 0;

        /// <summary>
        /// ReadKey and WriteKey are the overridable pair defining the key format; overrides must
        /// stay symmetric.
        /// </summary>
        protected virtual T ReadKey(IBinaryReader reader)
        {
            return reader.Read<T>();
        }

        protected virtual void WriteKey(IBinaryWriter writer, T value)
        {
            writer.Write(value);
        }

        public void Write(IBinaryWriter writer)
        {
            writer.Write((ushort) _mappings.Count);
            // Keys are written in index order, so the reader constructor's array lines up with the
            // indexes handed out here.
            _mappings.OrderBy(pair => pair.Value).Foreach(pair => WriteKey(writer, pair.Key));
        }

        public virtual void Dump(ILogger logger)
        {
            if (_byIndex != null)
            {
                _byIndex.For((i, val) => logger.Info("[{0}] {1}", i, val));
            }
        }
    }
}
