// ReSharper disable once CheckNamespace
namespace Dravevio.LogicController.Download
{
    /// <summary>
    /// A two-byte table record for an element output: the index the id mapper assigns to the point,
    /// then a bit-field byte. From(reader) reads both in the order Write emits them.
    /// </summary>
    public class OutPointTableEntry
    {
        private byte _index;

        private ConnectionPointBitField _bitField;

        public static OutPointTableEntry From(IOutPoint point, ElementIdMapper idMapper)
        {
            var entry = new OutPointTableEntry();
            entry._index = idMapper.GetIndex(point);
            // Only visibility and inversion come from the point; the third flag is false and the
            // last field is 0 for every output.
            entry._bitField = new ConnectionPointBitField(point.IsVisible, point.IsInverted, false, 0);
            return entry;
        }

        public void Write(IBinaryWriter writer)
        {
            writer.Write(_index);
            writer.Write((byte)this._bitField);
        }

        public static OutPointTableEntry From(IBinaryReader reader)
        {
            var entry = new OutPointTableEntry();
            entry._index = reader.Read<byte>();
            entry._bitField = new ConnectionPointBitField(reader.Read<byte>());
            return entry;
        }
    }
}
