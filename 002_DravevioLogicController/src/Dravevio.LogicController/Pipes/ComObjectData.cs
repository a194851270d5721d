/*
 * Packs a communication object number and its payload into a length-prefixed byte frame, and reads
 * that frame back. The frame holds a total length byte, a UInt16 object number, a payload length
 * byte and the payload, and Serialize and Deserialize must keep this field order in step.
 */
using System.IO;
using System.Linq;

namespace Dravevio.LogicController.Pipes
{
    public class ComObjectData : PipeData
    {
        private byte[] _data;
        private ushort _comObjectNumber;

        public ushort ComObjectNumber
        {
            get { return _comObjectNumber; }
            set { _comObjectNumber = value; }
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// The total counts the leading length byte too: a 3-byte payload gives 2 + 3 + 2 = 7,
        /// which matches the 1 + 2 + 1 + 3 bytes written.
        /// </summary>
        private byte TotalLength(byte? dataSize = null)
        {
            return (byte) (2 + (dataSize ?? _data.Length) + 2);
        }

        public override string ToString()
        {
            return string.Format("CO {0}: {1}", ComObjectNumber, Data == null ? "<none>" : string.Join(", ", Data.Select(b => b.ToString("x2"))));
        }

        public override void Deserialize(MemoryStream data)
        {
            var reader = new BinaryReader(data);
            var totalLength = reader.ReadByte();
            // Position is already past the length byte, so the added 1 counts it back into the
            // remaining frame.
            if (data.Length - data.Position + 1 < totalLength)
            {
                throw new EndOfStreamException("mismatch in total data length");
            }

            _comObjectNumber = reader.ReadUInt16();
            var dataLength = reader.ReadByte();
            // The payload length read from the frame must agree with the declared total before any
            // payload is read.
            if (totalLength != TotalLength(dataLength))
            {
                throw new InvalidDataException("mismatch in total data length");
            }

            _data = reader.ReadBytes(dataLength);
        }

        public override byte[] Serialize()
        {
            var dataStream = new MemoryStream();
            var writer = new BinaryWriter(dataStream);
            writer.Write(TotalLength());
            writer.Write(_comObjectNumber);
            writer.Write((byte)_data.Length);
            writer.Write(_data);
            return dataStream.ToArray();
        }
    }
}
