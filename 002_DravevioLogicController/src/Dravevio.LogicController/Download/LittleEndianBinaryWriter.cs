/*
 * Serializes values to a stream as raw little-endian bytes with no type tags, so a reader must
 * request the same types in the same order. Write tries byte arrays first, then the per-type
 * converter table built in the constructor, then enums, streams, byte sequences and Id values.
 * WriteWithByteCount adds a one-byte length prefix and handles converter-table types only. The
 * constructor decides whether Dispose closes the stream.
 */
namespace Dravevio.LogicController.Download
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;
    using Dravevio.LogicController.ValueConverter;

    /// <summary>
    ///     Works only with little endian byte representation, which is used by Silverlight running on Windows
    /// </summary>
    public class LittleEndianBinaryWriter : IBinaryWriter
    {
        private readonly Stream _stream;

        private readonly bool _closeOnDispose;

        private readonly Encoding _encoding;

        private readonly Dictionary<Type, Func<object, byte[]>> _converters;

        public LittleEndianBinaryWriter(Stream stream, bool closeOnDispose = true)
        {
            // BitConverter emits the host's byte order, so refusing big-endian hosts is what keeps
            // every converter's output little-endian.
            if (!BitConverter.IsLittleEndian)
            {
                throw new NotSupportedException(
                    "Big Endian not supported so far and must be implemented if required by hardware changes");
            }

            _stream = stream;
            _closeOnDispose = closeOnDispose;
            _encoding = Encoding.UTF8;
            _converters = CreateConverterMappings();
        }

        /// <summary>
        /// Each converter turns a boxed value into its byte image: bool and byte take 1 byte, char
        /// and Int16 take 2, Int32 and float take 4, and Int64, double, DateTime and Date take 8.
        /// Signed bytes are reinterpreted unchecked, so (sbyte)-1 becomes 0xFF, and strings are
        /// handed to ImageString with UTF-8.
        /// </summary>
        private Dictionary<Type, Func<object, byte[]>> CreateConverterMappings()
        {
            // The DateTime and Date entries read _converters only when invoked, after the
            // constructor has assigned it, and pass ToBinary() to the Int64 converter. Date goes
            // through ToDateTime() first, so both produce the same 8-byte layout.
            return new Dictionary<Type, Func<object, byte[]>>
                           {
                               { typeof(bool), o => BitConverter.GetBytes((bool)o) },
                               { typeof(byte), o => new[] { (byte)o } },
                               { typeof(char), o => BitConverter.GetBytes((char)o) },
                               { typeof(sbyte), o => new[] { unchecked((byte)(sbyte)o) } },
                               { typeof(Int16), o => BitConverter.GetBytes((Int16)o) },
                               { typeof(UInt16), o => BitConverter.GetBytes((UInt16)o) },
                               { typeof(Int32), o => BitConverter.GetBytes((Int32)o) },
                               { typeof(UInt32), o => BitConverter.GetBytes((UInt32)o) },
                               { typeof(Int64), o => BitConverter.GetBytes((Int64)o) },
                               { typeof(UInt64), o => BitConverter.GetBytes((UInt64)o) },
                               { typeof(float), o => BitConverter.GetBytes((float)o) },
                               { typeof(double), o => BitConverter.GetBytes((double)o) },
                               { typeof(decimal), o => GetDecimal((decimal)o) },
                               { typeof(bool?), o => BitConverter.GetBytes((bool)o) },
                               { typeof(byte?), o => new[] { (byte)o } },
                               { typeof(sbyte?), o => new[] { unchecked((byte)(sbyte)o) } },
                               { typeof(Int16?), o => BitConverter.GetBytes((Int16)o) },
                               { typeof(UInt16?), o => BitConverter.GetBytes((UInt16)o) },
                               { typeof(Int32?), o => BitConverter.GetBytes((Int32)o) },
                               { typeof(UInt32?), o => BitConverter.GetBytes((UInt32)o) },
                               { typeof(Int64?), o => BitConverter.GetBytes((Int64)o) },
                               { typeof(UInt64?), o => BitConverter.GetBytes((UInt64)o) },
                               { typeof(float?), o => BitConverter.GetBytes((float)o) },
                               { typeof(double?), o => BitConverter.GetBytes((double)o) },
                               { typeof(decimal?), o => GetDecimal((decimal)o) },

                               { typeof(string), o => (byte[])new ImageString((string)o, _encoding) },
                               {
                                   typeof(DateTime),
                                   o => _converters[typeof(Int64)](((DateTime)o).ToBinary())
                               },
                               {
                                   typeof(Date),
                                   o => _converters[typeof(Int64)](((Date)o).ToDateTime().ToBinary())
                               },
                               { typeof(Time), o => new TimeValueConverter().ToBytes((Time)o) },
                               { typeof(Color), o => new ColorValueConverter().ToBytes((Color)o) },
                               { typeof(Guid), o => ((Guid)o).ToByteArray() }
                           };
        }

        /// <summary>
        /// Writes the four ints from decimal.GetBits through a nested writer at 4 bytes each,
        /// giving 16 bytes; for example 1m gives 01 00 00 00 followed by twelve zero bytes.
        /// </summary>
        private byte[] GetDecimal(decimal value)
        {
            var stream = new MemoryStream();
            // The nested writer closes the MemoryStream when disposed, and ToArray still returns
            // the contents of a closed MemoryStream.
            using (var writer = new LittleEndianBinaryWriter(stream))
            {
                decimal.GetBits(value).Foreach(i => writer.Write(i));
            }

            return stream.ToArray();
        }

        /// <summary>
        /// The byte[] check comes first, so an array is written as-is, without the copy the
        /// IEnumerable&lt;byte&gt; path in WriteBaseType would make. Types missing from the table
        /// fall through to WriteBaseType.
        /// </summary>
        public void Write(object value)
        {
            if (value.GetType() == typeof(byte[]))
            {
                this.WriteBytes(value as byte[]);
            }
            else if (_converters.ContainsKey(value.GetType()))
            {
                this.WriteBytes(_converters[value.GetType()](value));
            }
            else
            {
                this.WriteBaseType(value);
            }
        }

        /// <summary>
        /// The count is a single byte: an Int32 writes 04 and then its four bytes. The length is
        /// cast to byte, so a 300-byte string writes a count of 44. Enums, streams, byte arrays and
        /// Id values are not in the table, so they throw here.
        /// </summary>
        public void WriteWithByteCount(object value)
        {
            if (_converters.ContainsKey(value.GetType()))
            {
                byte[] bytes = _converters[value.GetType()](value);
                // The boxed byte goes through Write and the byte converter and produces exactly
                // one byte.
                this.Write((byte)bytes.Length);
                this.WriteBytes(bytes);
            }
            else
            {
                throw new NotSupportedException(string.Format("Type '{0}' is not supported so far", value.GetType()));
            }
        }

        private void WriteBaseType(object value)
        {
            if (value.GetType().IsEnum)
            {
                // An enum is written as its underlying integral type, and unboxing a boxed enum to
                // that type is allowed; an Int32-backed enum therefore takes 4 bytes.
                this.WriteBytes(_converters[Enum.GetUnderlyingType(value.GetType())](value));
            }
            else if (value is System.IO.Stream)
            {
                // Copies the source stream from its current position to its end into a buffer,
                // then writes that buffer.
                using (var stream = new MemoryStream())
                {
                    (value as System.IO.Stream).CopyTo(stream);
                    this.WriteBytes(stream.ToArray());
                }
            }
            else if (value is IEnumerable<byte>)
            {
                this.WriteBytes((value as IEnumerable<byte>).ToArray());
            }
            else if (value is Id)
            {
                this.WriteBytes((value as Id).GetBytes());
            }
        }

        private void WriteBytes(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }

        public void Write<T>(T value, T defaultValue) where T : class
        {
            // defaultValue stands in for value when value is null.
            this.Write(value ?? defaultValue);
        }

        public void Dispose()
        {
            // With closeOnDispose false, the caller keeps ownership of the stream.
            if (_closeOnDispose)
            {
                _stream.Dispose();
            }
        }

        public void Flush()
        {
            _stream.Flush();
        }
    }
}
