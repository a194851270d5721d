/*
 * Maps DPT datatypes to byte indexes in one of two modes. FromDatatypes numbers every enum value
 * in Enum.GetValues order for writing. FromTable reads a count byte followed by one uint per
 * datatype for index lookups. Each Get works only in its own mode and throws NotSupportedException
 * in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Download
{
    public class DptMapper
    {
        private Dictionary<Datatype, byte> _types;
        private Datatype[] _byIndex;

        private DptMapper()
        {
        }

        public static DptMapper FromDatatypes()
        {
            // The byte counter gives the first datatype index 0, the next 1, and so on.
            byte counter = 0;
            var mapper = new DptMapper();
            mapper._types = Enum.GetValues(typeof(Datatype))
                .Cast<Datatype>()
                .ToDictionary(datatype => datatype, datatype => counter++);
            return mapper;
        }

        public static DptMapper FromTable(IBinaryReader reader)
        {
            var mapper = new DptMapper();
            var temp = new List<Datatype>();
            // The table position of each datatype becomes its index.
            Enumerable.Range(0, reader.Read<byte>()).Foreach(_ => temp.Add((Datatype) reader.Read<uint>()));
            mapper._byIndex = temp.ToArray();
            return mapper;
        }

        public byte Get(Datatype type)
        {
            if (_types == null)
            {
                throw new NotSupportedException("Initialized by table");
            }
            return _types[type];
        }

        public Datatype Get(byte index)
        {
            if (_byIndex == null)
            {
                throw new NotSupportedException("Initialized by data type");
            }
            return _byIndex[index];
        }

        public void Load(IBinaryReader reader)
        {
            _types = new Dictionary<Datatype, byte>();
        }

        public void Write(IBinaryWriter writer, bool writeAll)
        {
            if (writeAll)
            {
                // A table-loaded mapper writes its entries back in read order, and an enum-built
                // one writes them ordered by assigned index. Either way, position in the output
                // equals index.
                IEnumerable<Datatype> types = _byIndex != null
                    ? (IEnumerable<Datatype>) _byIndex
                    : _types.OrderBy(pair => pair.Value).Select(pair => pair.Key);
                writer.Write((byte) types.Count());
                types.Foreach(type => writer.Write(type));
                return;
            }
            // When writeAll is false only a zero count is emitted, which FromTable reads as an
            // empty table.
            writer.Write((byte) 0);
        }

        public void Dump(ILogger logger)
        {
            logger.Info("DPT mappings:");
            if (_byIndex != null)
            {
                // Only a table-loaded mapper has entries to list; an enum-built one logs just the
                // heading.
                Using.Do(logger.Indent(), () =>
                    _byIndex.For((i, datatype) => logger.Info("[{0}] {1}", i, datatype)));
            }
        }
    }
}
