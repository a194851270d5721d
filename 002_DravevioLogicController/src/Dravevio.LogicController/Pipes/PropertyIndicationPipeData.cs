/*
 * Converts a property indication message to and from a length-prefixed binary frame: object type,
 * instance, property id, count, start index, then a sized data block. Serialize writes the fields
 * in the same order that Deserialize reads them back. TotalLength supplies the frame size used
 * both to write the first byte and to check it on reading.
 */
using System.IO;

namespace Dravevio.LogicController.Pipes
{
    public class PropertyIndicationPipeData : PipeData
    {
        private ushort _objectType;
        private byte _objectInstance;
        private byte _propertyId;
        private byte _count;
        private ushort _startIndex;
        private byte[] _data;

        /// <summary>
        /// Leaves _data null, so Deserialize must run before Serialize or TotalLength, which read
        /// _data.Length.
        /// </summary>
        public PropertyIndicationPipeData()
        {
        }

        public PropertyIndicationPipeData(ushort objectType, byte objectInstance, byte propertyId, byte[] data)
        {
            _objectType = objectType;
            _propertyId = propertyId;
            _objectInstance = objectInstance;
            // the whole value as one element from the first (index 0 would be the element count)
            _count = 1;
            _startIndex = 1;
            _data = data;
        }

        public byte[] Data { get { return _data; } }

        public ushort StartIndex { get { return _startIndex; } }

        public byte Count { get { return _count; } }

        public byte PropertyId { get { return _propertyId; } }

        public byte ObjectInstance { get { return _objectInstance; } }

        public ushort ObjectType { get { return _objectType; } }

        public override void Deserialize(MemoryStream data)
        {
            var reader = new BinaryReader(data);
            var totalLength = reader.ReadByte();
            // The +1 counts the length byte already read, since the total includes itself; a
            // 13-byte frame leaves 12 bytes at this point.
            if( data.Length - data.Position + 1 < totalLength )
            {
                throw new EndOfStreamException("mismatch in total data length");
            }

            _objectType = reader.ReadUInt16();
            _objectInstance = reader.ReadByte();
            _propertyId = reader.ReadByte();
            _count = reader.ReadByte();
            _startIndex = reader.ReadUInt16();
            var dataLength = reader.ReadByte();
            // Combined with the check above, this ensures that dataLength bytes remain for
            // ReadBytes.
            if( totalLength != TotalLength(dataLength) )
            {
                throw new InvalidDataException("mismatch in total data length");
            }

            _data = reader.ReadBytes(dataLength);
        }

        private byte TotalLength(byte? dataSize = null)
        {
            // Fixed header size: 1 length byte, 2 for object type, 1 each for instance, property
            // and count, 2 for start index and 1 for data length; 4 data bytes give 13.
            const int restByte = 9;

            return (byte)(restByte + (dataSize.HasValue ? dataSize.Value : _data.Length));
        }

        public override byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // BinaryWriter writes the ushort fields little-endian, which matches BinaryReader in
            // Deserialize.
            writer.Write(TotalLength());
            writer.Write(_objectType);
            writer.Write(_objectInstance);
            writer.Write(_propertyId);
            writer.Write(_count);
            writer.Write(_startIndex);
            writer.Write((byte)_data.Length);
            if( _data.Length > 0 )
            {
                writer.Write(_data);
            }

            return stream.ToArray();
        }
    }
}
