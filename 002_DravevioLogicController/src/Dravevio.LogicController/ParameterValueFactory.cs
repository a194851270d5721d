/*
 * Serializes parameter values into a type-tagged byte format and reads them back. ToBytes maps the
 * value's runtime type to a ParameterValueTypes code, writes that code as the first byte, then
 * appends the payload from the matching CreatorInfo.To. FromReader reverses this: it reads the tag
 * byte, asks that creator's ByteCount how many payload bytes follow, and decodes them with From.
 * Strings are written with a length prefix from SevenBitEncodedLength instead of a fixed width.
 * ConvertValue and the two Get overloads translate between CLR types and type codes through
 * _typeMappings and its lazily built reverse table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController
{
    /// <summary>
    /// Convert between parameter value types.
    /// </summary>
    public static class ParameterValueFactory
    {
        /// <summary>
        /// StringConverter encodes with this; the String creator decodes with Encoding.UTF8
        /// directly, so both directions use UTF-8.
        /// </summary>
        private static readonly Encoding _encoding = Encoding.UTF8;

        private static Dictionary<ParameterValueTypes, Type> _typeMappingsReverse;

        public static Dictionary<ParameterValueTypes, Type> TypeMappingsReverse
        {
            get
            {
                // Built on first access by swapping the keys and values of _typeMappings; this
                // works because no enum value appears twice there. Undefined has no entry, so
                // looking it up throws KeyNotFoundException.
                return _typeMappingsReverse ?? (_typeMappingsReverse = _typeMappings.ToDictionary(pair => pair.Value, pair => pair.Key));
            }
        }

        /// <summary>
        /// Decides which runtime types ToBytes and Get(object) accept; any other type (apart from
        /// enums, which ToBytes converts first) throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, ParameterValueTypes> _typeMappings = new Dictionary<Type, ParameterValueTypes>
        {
            {typeof(byte), ParameterValueTypes.Byte},
            {typeof(sbyte), ParameterValueTypes.SByte},
            {typeof(bool), ParameterValueTypes.Bool},
            {typeof(short), ParameterValueTypes.Int16},
            {typeof(ushort), ParameterValueTypes.UInt16},
            {typeof(int), ParameterValueTypes.Int32},
            {typeof(uint), ParameterValueTypes.UInt32},
            {typeof(long), ParameterValueTypes.Int64},
            {typeof(ulong), ParameterValueTypes.UInt64},
            {typeof(float), ParameterValueTypes.Single},
            {typeof(double), ParameterValueTypes.Double},
            {typeof(TimeSpan), ParameterValueTypes.TimeSpan},
            {typeof(DateTime), ParameterValueTypes.DateTime},
            {typeof(Date), ParameterValueTypes.Date},
            {typeof(string), ParameterValueTypes.String},
            {typeof(Time), ParameterValueTypes.Time},
            {typeof(decimal), ParameterValueTypes.Decimal},
            {typeof(Color), ParameterValueTypes.Color}
        };

        /// <summary>
        /// A null value yields Byte, the zero code, rather than throwing.
        /// </summary>
        public static ParameterValueTypes Get(object value)
        {
            if (value == null)
            {
                return ParameterValueTypes.Byte;
            }

            return _typeMappings[value.GetType()];
        }
        public static Type Get(ParameterValueTypes type)
        {
            return TypeMappingsReverse[type];
        }

        /// <summary>
        /// Arrays are treated as raw payload bytes: every element is cast to byte and decoded by
        /// the type's From. Other values go through Convert.ChangeType, so an int 5 requested as
        /// Double comes back as 5.0.
        /// </summary>
        public static object ConvertValue(object value, ParameterValueTypes type)
        {
            if (value == null)
            {
                return null;
            }

            if (value is Array)
            {
                var bytes = ((Array)value).Cast<byte>().ToArray();

                return _creators[type].From(bytes);
            }

            return Convert.ChangeType(value, TypeMappingsReverse[type]);
        }

        /// <summary>
        /// A null value is not special-cased and fails at value.GetType().
        /// </summary>
        public static byte[] ToBytes(object value)
        {
            if (value is Enum)
            {
                // An enum becomes its underlying integral value, so an int-backed enum is tagged
                // Int32 and read back as a plain int.
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }

            var byteType = _typeMappings[value.GetType()];

            var bytes = new List<byte>(_creators[byteType].To(value));

            // The tag goes first because FromReader reads it before anything else. For example,
            // int 1 becomes [5, 1, 0, 0, 0] on a little-endian machine.
            bytes.Insert(0, (byte)byteType);
            return bytes.ToArray();
        }

        /// <summary>
        /// One codec per type code: To produces the payload without the tag, From decodes a
        /// payload, and ByteCount tells FromReader how many payload bytes to read.
        /// </summary>
        private class CreatorInfo
        {
            public Func<object, byte[]> To;
            public Func<byte[], object> From;
            /// <summary>
            /// By default the length is taken from the reader through SevenBitEncodedLength.
            /// Fixed-width types override it with a constant.
            /// </summary>
            public Func<IBinaryReader, int> ByteCount = reader => SevenBitEncodedLength.Get(reader);
        }

        /// <summary>
        /// Each ByteCount must equal the length To produces, or FromReader would read too few or
        /// too many bytes and misalign every later value. Bool gives 1 byte, Int64 gives 8, Time
        /// gives 3 via TimeValueConverter, and Decimal gives 16. TimeSpan is stored as its ticks.
        /// DateTime and Date are stored through DateTime.ToBinary, with Date first converted by
        /// ToDateTime.
        /// </summary>
        private static readonly Dictionary<ParameterValueTypes, CreatorInfo> _creators = new Dictionary<ParameterValueTypes, CreatorInfo>
        {

            {
                ParameterValueTypes.Byte,
                new CreatorInfo
                {
                    To = o => new[] { (byte)o },
                    From = bytes => bytes[0],
                    ByteCount = a => 1,
                }
            },
            {
                ParameterValueTypes.SByte,
                new CreatorInfo
                {
                    To = o => new[] { (byte)(sbyte)o },
                    From = bytes => (sbyte)bytes[0],
                    ByteCount = a => 1,
                }
            },
            {
                ParameterValueTypes.Bool,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((bool)o),
                    From = bytes => BitConverter.ToBoolean(bytes, 0),
                    ByteCount = a => 1
                }
            },
            {
                ParameterValueTypes.Int16,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((short)o),
                    From = bytes => BitConverter.ToInt16(bytes, 0),
                    ByteCount = a => 2
                }
            },
            {
                ParameterValueTypes.UInt16,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((ushort)o),
                    From = bytes => BitConverter.ToUInt16(bytes, 0),
                    ByteCount = a => 2
                }
            },
            {
                ParameterValueTypes.Int32,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((int)o),
                    From = bytes => BitConverter.ToInt32(bytes, 0),
                    ByteCount = a => 4
                }
            },
            {
                ParameterValueTypes.UInt32,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((uint)o),
                    From = bytes => BitConverter.ToUInt32(bytes, 0),
                    ByteCount = a => 4
                }
            },
            {
                ParameterValueTypes.Int64,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((long)o),
                    From = bytes => BitConverter.ToInt64(bytes, 0),
                    ByteCount = a => 8
                }
            },
            {
                ParameterValueTypes.UInt64,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((ulong)o),
                    From = bytes => BitConverter.ToUInt64(bytes, 0),
                    ByteCount = a => 8
                }
            },
            {
                ParameterValueTypes.Single,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((float)o),
                    From = bytes => BitConverter.ToSingle(bytes, 0),
                    ByteCount = a => 4
                }
            },
            {
                ParameterValueTypes.Double,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes((double)o),
                    From = bytes => BitConverter.ToDouble(bytes, 0),
                    ByteCount = a => 8
                }
            },
            {
                ParameterValueTypes.TimeSpan,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes(((TimeSpan)o).Ticks),
                    From = bytes => new TimeSpan(BitConverter.ToInt64(bytes, 0)),
                    ByteCount = a => 8
                }
            },
            {
                ParameterValueTypes.DateTime,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes(((DateTime)o).ToBinary()),
                    From = bytes => DateTime.FromBinary(BitConverter.ToInt64(bytes, 0)),
                    ByteCount = a => 8
                }
            },

            {
                ParameterValueTypes.Date,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes(((Date)o).ToDateTime().ToBinary()),
			        From = bytes => Date.From(DateTime.FromBinary(BitConverter.ToInt64(bytes, 0))),
                    ByteCount = a => 8
                }
            },
            {
                ParameterValueTypes.String,
                new CreatorInfo
                {
                    To = o => StringConverter.To((string)o),
                    From = bytes => Encoding.UTF8.GetString(bytes),
                    ByteCount = reader => SevenBitEncodedLength.Get(reader),
                }
            },
            {
                ParameterValueTypes.Time,
                new CreatorInfo
                {
                    To = o => new TimeValueConverter().ToBytes((Time)o),
                    From = bytes => new TimeValueConverter().FromKnx(bytes).As<Time>(),
                    ByteCount = a => 3
                }
            },
            {
                ParameterValueTypes.Decimal,
                new CreatorInfo
                {
                    To = o => ((decimal)o).AsBytes(),
                    From = bytes => bytes.ToDecimal(),
                    ByteCount = a => 16
                }
            },
            {
                ParameterValueTypes.Color,
                new CreatorInfo
                {
                    To = o => BitConverter.GetBytes(((Color)o).AsUint()),
                    From = bytes => new Color(BitConverter.ToUInt32(bytes, 0)),
                    ByteCount = a => 4
                }
            }
        };

   
        /// <summary>
        /// Produces the String payload: the UTF-8 bytes preceded by their length.
        /// </summary>
        private static class StringConverter
        {
            public static byte[] To(string value)
            {
                var builder = _encoding.GetBytes(value).ToList();
                // The prefix is made from the byte count, not the character count. That is the
                // length the reader's ByteCount must return for ReadBytes.
                builder.InsertRange(0, SevenBitEncodedLength.Make(builder.Count));
                return builder.ToArray();
            }
        }

        /// <summary>
        /// The numeric values are the tag bytes written by ToBytes, so renumbering them changes how
        /// existing bytes are decoded. Undefined has no creator or type mapping.
        /// </summary>
        public enum ParameterValueTypes : byte
        {
            Byte = 0,
            SByte = 1,
            Bool = 2,
            Int16 = 3,
            UInt16 = 4,
            Int32 = 5,
            UInt32 = 6,
            Int64 = 7,
            UInt64 = 8,
            Single = 9,
            Double = 10,
            TimeSpan = 11,
            DateTime = 12,
            String = 13,
            Time = 14,
            Decimal = 15,
            Color = 16,
            Date = 17,
            Undefined = 0xFF
        }

        public static object FromReader(IBinaryReader reader)
        {
            // BitConverter uses the machine's byte order, so the payloads are only read on
            // little-endian machines.
            if (!BitConverter.IsLittleEndian) { throw new NotSupportedException("only little endian supported so far"); }

            var type = (ParameterValueTypes)reader.Read<byte>();
            // A tag byte with no creator, such as Undefined, throws KeyNotFoundException here.
            var creator = _creators[type];

            // For strings, ByteCount reads the length from the same reader before ReadBytes runs,
            // so the order of these reads matters. For example, "ab" is stored as [13, prefix for
            // 2, 'a', 'b'] and yields 2 bytes to decode.
            var bytes = reader.ReadBytes(creator.ByteCount(reader));

            return creator.From(bytes);
        }
    }
}
