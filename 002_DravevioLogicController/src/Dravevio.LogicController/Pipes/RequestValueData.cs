/*
 * A pipe record that carries one ComObjectNumber as exactly two bytes, both when written and when
 * read.
 */
namespace Dravevio.LogicController.Pipes
{
    using System;
    using System.IO;

    public class RequestValueData : PipeData
    {
        private ushort _comObjectNumber;

        public ushort ComObjectNumber
        {
            get
            {
                return _comObjectNumber;
            }
            set
            {
                _comObjectNumber = value;
            }
        }

        public override string ToString()
        {
            return string.Format("Request CO-Value ({0})", _comObjectNumber);
        }

        public override void Deserialize(MemoryStream data)
        {
            // The BinaryReader is left undisposed because disposing it would close the shared
            // stream. Fewer than two remaining bytes make ReadUInt16 throw, which stops the
            // factory.
            var reader = new BinaryReader(data);
            this._comObjectNumber = reader.ReadUInt16();
        }

        public override byte[] Serialize()
        {
            return BitConverter.GetBytes(this.ComObjectNumber);
        }
    }
}
