// ReSharper disable once CheckNamespace
namespace Dravevio.LogicController.Download
{
    public class ParameterTableEntry
    {
        private byte _index;

        private object _value;

        private bool _isImportant;

        public byte Index
        {
            get { return _index; }
        }

        public object Value
        {
            get { return _value; }
        }

        /// <summary>
        /// A parameter is important only when object.Equals finds that its value differs from its
        /// default. For example, default 5 with value 5 gives IsImportant false and a null Value.
        /// The index is cast to byte, so 256 becomes 0.
        /// </summary>
        public static ParameterTableEntry From(IParameter parameter, int index, IElement element)
        {
            var entry = new ParameterTableEntry();
            entry._index = (byte)index;
            entry._isImportant = !object.Equals(parameter.DefaultValue, parameter.Value);
            entry._value = entry._isImportant ? parameter.Value : null;
            return entry;
        }

        public bool IsImportant
        {
            get { return _isImportant; }
        }

        public void Write(IBinaryWriter writer)
        {
            writer.Write(_index);
            // The index byte comes first, then the factory's encoding of the value, which is the
            // order From(reader) reads back.
            writer.Write(ParameterValueFactory.ToBytes(_value));
        }

        public static ParameterTableEntry From(IBinaryReader reader)
        {
            var entry = new ParameterTableEntry();
            entry._index = reader.Read<byte>();
            entry._value = ParameterValueFactory.FromReader(reader);
            // Entries read from a stream are always marked important.
            entry._isImportant = true;
            return entry;
        }

        public void Dump(ILogger logger)
        {
            logger.Info("[{0}] Parameter value={1}", _index, this._value);
        }
    }
}
