/*
 * Stores one link as the element index and point position of its input end and its output end. It
 * is written as ushort, byte, ushort, byte (six bytes), and read back in the same order.
 */
namespace Dravevio.LogicController.Download
{
    using Dravevio.LogicController.Circuitry;

    public class LinkTableEntry
    {
        private ushort _inElemntIndex;
        private byte _inIndex;
        private ushort _outElemntIndex;
        private byte _outIndex;

        public byte OutIndex { get { return _outIndex; } }
        public ushort OutElemntIndex { get { return _outElemntIndex; } }
        public byte InIndex { get { return _inIndex; } }
        public ushort InElemntIndex { get { return _inElemntIndex; } }

        /// <summary>
        /// Element indices come from the ushort mapping. Positions come from GetIndex, which counts
        /// ins and outs separately. So in index 0 and out index 0 mean the first input and the
        /// first output of their respective elements.
        /// </summary>
        public static LinkTableEntry From(ILink link, ElementIdMapper idMapper)
        {
            var entry = new LinkTableEntry();
            entry._inElemntIndex = idMapper.Get(link.InPoint.ElementId);
            entry._inIndex = idMapper.GetIndex(link.InPoint);
            entry._outElemntIndex = idMapper.Get(link.OutPoint.ElementId);
            entry._outIndex = idMapper.GetIndex(link.OutPoint);

            return entry;
        }
        public static LinkTableEntry From(IBinaryReader reader)
        {
            var entry = new LinkTableEntry();
            entry._inElemntIndex = reader.Read<ushort>();
            entry._inIndex = reader.Read<byte>();
            entry._outElemntIndex = reader.Read<ushort>();
            entry._outIndex = reader.Read<byte>();

            return entry;
        }
        public void Write(IBinaryWriter writer)
        {
            writer.Write(_inElemntIndex);
            writer.Write(_inIndex);
            writer.Write(_outElemntIndex);
            writer.Write(_outIndex);
        }
    }
}
