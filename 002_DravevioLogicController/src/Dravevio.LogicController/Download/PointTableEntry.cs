/*
 * Stores one connection point. It holds the point's position among its element's ins or outs, a
 * bit field packing visibility, inversion, a has-value flag and a datatype index, and a constant
 * value when that flag is set. Entries are built from live input or output points, or read from a
 * reader. Write emits the index, the bit field as one byte, then the value if present.
 */
namespace Dravevio.LogicController.Download
{
    using System;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;

    public class PointTableEntry
    {
        private byte _index;
        private ConnectionPointBitField _bitField;
        private object _value;

        public byte Index { get { return _index; } }

        public ConnectionPointBitField BitField { get { return _bitField; } }
        public byte DptIndex { get { return _bitField.DptIndex; } }
        public object Value { get { return _value; } }

        /// <summary>
        /// An input's datatype is its current type. If that is Any and the input holds a value, the
        /// value's own datatype is used instead.
        /// </summary>
        public static PointTableEntry From(IInPoint point, ElementIdMapper idMapper, DptMapper dptMapper, DatapointTypeManager dptManager)
        {
            var dptInfo = dptManager.GetCurrentFor(point);
            if(dptInfo.Type.AsDataType() == Datatype.Any && null != point.Value )
                dptInfo = DataTypeInfo.For(dptManager.GetFor(point.Value.DataType));

            var entry = new PointTableEntry();
            entry._index = idMapper.GetIndex(point);
            entry._bitField = new ConnectionPointBitField(point.IsVisible,
                                                          point.IsInverted,
                                                          !point.IsVisible && point.Value != null,
                                                          dptMapper.Get(dptInfo.Type.AsDataType()));
            if (entry._bitField.HasValue)
                entry._value = point.Value.TheValue;

            return entry;
        }
        /// <summary>
        /// Outputs never carry a value; their has-value flag is always false.
        /// </summary>
        public static PointTableEntry From(IOutPoint point, ElementIdMapper idMapper, DptMapper dptMapper, DatapointTypeManager dptManager)
        {
            var entry = new PointTableEntry();
            entry._index = idMapper.GetIndex(point);
            entry._bitField = new ConnectionPointBitField(point.IsVisible,
                                                          point.IsInverted,
                                                          false,
                                                          dptMapper.Get(dptManager.GetCurrentFor(point).Type.AsDataType()));

            return entry;
        }
        public void Write(IBinaryWriter writer)
        {
            writer.Write(_index);
            writer.Write((byte)_bitField);
            if (_bitField.HasValue)
                writer.Write(_value);
        }

        public static PointTableEntry From(IBinaryReader reader, DptMapper dptMapper)
        {
            var entry = new PointTableEntry();
            entry._index = reader.Read<byte>();
            entry._bitField = new ConnectionPointBitField(reader.Read<byte>());
            if (entry._bitField.HasValue)
                entry._value = reader.Read(dptMapper.Get(entry._bitField.DptIndex));

            return entry;
        }

        public void Dump(ILogger logger)
        {
            if (logger != null)
                logger.Info("[{0}] {1} value={2}", _index, _bitField, (_bitField.HasValue ? _value : "<none>"));
        }
    }
}
