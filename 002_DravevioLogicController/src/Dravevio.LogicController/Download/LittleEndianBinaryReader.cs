/*
 * Reads typed values one after another from a stream. Each supported type is mapped to a function
 * that pulls its bytes from one shared BinaryReader. The generic, Type and Datatype overloads all
 * end in the same lookup, so values come out in the order they were written, and each call moves
 * the stream forward. Disposing closes the stream only if the constructor was asked to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Download
{
    public class LittleEndianBinaryReader : IBinaryReader
    {
        private readonly BinaryReader _reader;
        private readonly Stream _stream;
        /// <summary>
        /// When false, the caller keeps ownership of the stream and must close it.
        /// </summary>
        private readonly bool _closeOnDispose;
        /// <summary>
        /// Keys are exact types; enums are not keys and are resolved through their underlying type
        /// in Read(Type).
        /// </summary>
        private readonly Dictionary<Type, Func<BinaryReader, object>> _converters;

        public LittleEndianBinaryReader(Stream stream, bool closeOnDispose = true)
        {
            // The check runs before any field is set, so a big-endian host fails at construction
            // rather than on a later read.
            if (!BitConverter.IsLittleEndian)
            {
                throw new NotSupportedException(
                    "Big Endian not supported so far and must be implemented if required by hardware changes");
            }

            _stream = stream;
            _closeOnDispose = closeOnDispose;
            // With UTF8, ReadString expects a 7-bit encoded byte-length prefix, and ReadChar may
            // consume one to four bytes for one character.
            _reader = new BinaryReader(stream, Encoding.UTF8);
            _converters = CreateConverterMappings();
        }

        private Dictionary<Type, Func<BinaryReader, object>> CreateConverterMappings()
        {
            return new Dictionary<Type, Func<BinaryReader, object>>
                                 {
                                     { typeof (bool), r => r.ReadBoolean() },
                                     { typeof (byte), r => r.ReadByte() },
                                     { typeof (char), r => r.ReadChar() },
                                     { typeof (sbyte), r => r.ReadSByte() },
                                     { typeof (short), r => r.ReadInt16() },
                                     { typeof (ushort), r => r.ReadUInt16() },
                                     { typeof (int), r => r.ReadInt32() },
                                     { typeof (uint), r => r.ReadUInt32() },
                                     { typeof (long), r => r.ReadInt64() },
                                     { typeof (ulong), r => r.ReadUInt64() },
                                     { typeof (float), r => r.ReadSingle() },
                                     { typeof (double), r => r.ReadDouble() },
                                     { typeof (decimal), r => ReadDecimal(r) },
                                     { typeof (bool?), r => r.ReadBoolean() },
                                     { typeof (byte?), r => r.ReadByte() },
                                     { typeof (sbyte?), r => r.ReadSByte() },
                                     { typeof (short?), r => r.ReadInt16() },
                                     { typeof (ushort?), r => r.ReadUInt16() },
                                     { typeof (int?), r => r.ReadInt32() },
                                     { typeof (uint?), r => r.ReadUInt32() },
                                     { typeof (long?), r => r.ReadInt64() },
                                     { typeof (ulong?), r => r.ReadUInt64() },
                                     { typeof (float?), r => r.ReadSingle() },
                                     { typeof (double?), r => r.ReadDouble() },
                                     { typeof (decimal?), r => ReadDecimal(r) },
                                     { typeof (string), r => r.ReadString() },
                                     { typeof (DateTime), r => DateTime.FromBinary(r.ReadInt64()) },
                                     { typeof (Date), r => Date.From(DateTime.FromBinary(r.ReadInt64())) },
                                     { typeof (Time), r => new TimeValueConverter().FromKnx(r.ReadBytes(3)).TheValue },
                                     { typeof (Guid), r => new Guid(r.ReadBytes(16)) },
                                     { typeof (Color), r => new ColorValueConverter().FromKnx(r.ReadBytes(3)).TheValue },
                                     { typeof (Id), r => Id.FromBytes(r.ReadBytes(Id.Size)) }
                                 };
        }


        private decimal ReadDecimal(BinaryReader reader)
        {
            // The four integers are taken in the order the decimal(int[]) constructor expects
            // (low, middle, high, flags), 16 bytes in all; invalid flags make that constructor
            // throw ArgumentException.
            var digits = new[]
                             {
                                 reader.ReadInt32(),
                                 reader.ReadInt32(),
                                 reader.ReadInt32(),
                                 reader.ReadInt32()
                             };

            return new decimal(digits);
        }

        public T Read<T>()
        {
            // For an enum T the object holds the underlying integer, which the CLR allows to unbox
            // straight to the enum.
            return (T)Read(typeof(T));
        }

        public object Read(Type type)
        {
            Func<BinaryReader, object> converter;
            if (_converters.TryGetValue(type, out converter))
            {
                return converter(_reader);
            }

            // An int-based enum, for example, reads four bytes through the int converter.
            if (type.IsEnum && _converters.TryGetValue(Enum.GetUnderlyingType(type), out converter))
            {
                return converter(_reader);
            }

            // An unmapped type throws before any bytes are read, so the stream position is
            // unchanged.
            throw new NotSupportedException(type.ToString());
        }


        public byte[] ReadBytes(int count)
        {
            // BinaryReader returns a shorter array at end of stream; for example, asking for 8
            // with 5 bytes left gives 5, which becomes an EndOfStreamException here.
            var readBytes = _reader.ReadBytes(count);

            if (readBytes.Length < count)
            {
                throw new EndOfStreamException("No more data available");
            }

            return readBytes;
        }

        public object Read(Datatype datatype)
        {
            // The converter is chosen by the runtime type of the datatype's minimum value, so that
            // type must be one of the mapped keys.
            return Read(Value.Min(datatype).GetType());
        }

        public void Dispose()
        {
            if (_closeOnDispose)
            {
                _stream.Dispose();
            }
        }
    }
}
