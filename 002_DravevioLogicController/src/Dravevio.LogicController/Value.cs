/*
 * Value pairs a boxed value with its datatype and a mutable IsNew flag. Create brings an
 * IConvertible value to the CLR type that TypeFactory maps to the datatype, or infers the datatype
 * from the runtime type when none is given. Min, Max and CreateDefault give per-datatype bounds
 * and defaults as plain objects. Cast and Parse turn numbers and text into values. Equality looks
 * only at TheValue and ignores DataType and IsNew.
 */
using System;
using System.Globalization;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController
{
    /// <summary>
    /// A value of a connection point or com object together with its <see cref="Datatype"/>.
    /// A value is new until the engine has passed it on (see <see cref="AsOld"/>).
    /// </summary>
    public class Value
    {
        /// <summary>
        /// Every construction starts as new; Clone and Inverted copy the source's flag afterwards
        /// through the initializer.
        /// </summary>
        private Value(object theValue, Datatype dataType)
        {
            TheValue = theValue;
            DataType = dataType;
            IsNew = true;
        }

        public object TheValue { get; private set; }

        public Datatype DataType { get; private set; }

        public bool IsNew { get; private set; }

        public static Value Create<T>(T value)
        {
            // The datatype is inferred from the runtime type. For example, Create(3) gives
            // FourByteSigned, both 3.5 and 3.5f give FourByteFloat, and null or a string gives
            // Any.
            return Create(value, DatatypeOf(value));
        }

        public static Value Create<T>(T value, Datatype dataType)
        {
            object theValue = value;
            // Nothing is converted for null or Any. A value whose type lacks IConvertible is
            // stored unchanged even when its type differs, and an out-of-range number makes
            // Convert.ChangeType throw OverflowException.
            if (theValue != null && dataType != Datatype.Any)
            {
                var type = TypeExtensions.TypeFactory.GetFor(dataType);
                if (theValue.GetType() != type && theValue is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                {
                    theValue = Convert.ChangeType(theValue, type, CultureInfo.InvariantCulture);
                }
            }
            return new Value(theValue, dataType);
        }

        public static object CreateDefault(Datatype dataType)
        {
            switch (dataType)
            {
                case Datatype.Any:
                    return null;
                case Datatype.Date:
                    return Date.MinValue;
                default:
                    return Activator.CreateInstance(TypeExtensions.TypeFactory.GetFor(dataType));
            }
        }

        public static Value GetDefault(Datatype dataType)
        {
            return Create(CreateDefault(dataType), dataType);
        }

        /// <summary>
        /// The results are boxed in different CLR types. Both float datatypes are returned as
        /// double, so callers must unbox per datatype. FourByteFloat's minimum is the most negative
        /// float, not the smallest positive one.
        /// </summary>
        public static object Min(Datatype dataType)
        {
            switch (dataType)
            {
                case Datatype.OneBit:
                    return false;
                case Datatype.TwoBit:
                case Datatype.FourBit:
                case Datatype.OneByteUnsigned:
                    return byte.MinValue;
                case Datatype.OneByteSigned:
                    return sbyte.MinValue;
                case Datatype.TwoByteUnsigned:
                    return ushort.MinValue;
                case Datatype.TwoByteSigned:
                    return short.MinValue;
                case Datatype.TwoByteFloat:
                    return (double)Eis5Value.Min;
                case Datatype.FourByteUnsigned:
                    return uint.MinValue;
                case Datatype.FourByteSigned:
                    return int.MinValue;
                case Datatype.FourByteFloat:
                    return (double)float.MinValue;
                case Datatype.Time:
                    return Time.MinValue;
                case Datatype.Date:
                    return Date.MinValue;
                case Datatype.DateTime:
                    return new System.DateTime(1900, 1, 1);
                case Datatype.Color:
                    return Color.MinValue;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The two- and four-bit maxima are 2^2−1 = 3 and 2^4−1 = 15, which match the widths in
        /// BitSize.
        /// </summary>
        public static object Max(Datatype dataType)
        {
            switch (dataType)
            {
                case Datatype.OneBit:
                    return true;
                case Datatype.TwoBit:
                    return (byte)3;
                case Datatype.FourBit:
                    return (byte)15;
                case Datatype.OneByteUnsigned:
                    return byte.MaxValue;
                case Datatype.OneByteSigned:
                    return sbyte.MaxValue;
                case Datatype.TwoByteUnsigned:
                    return ushort.MaxValue;
                case Datatype.TwoByteSigned:
                    return short.MaxValue;
                case Datatype.TwoByteFloat:
                    return (double)Eis5Value.Max;
                case Datatype.FourByteUnsigned:
                    return uint.MaxValue;
                case Datatype.FourByteSigned:
                    return int.MaxValue;
                case Datatype.FourByteFloat:
                    return (double)float.MaxValue;
                case Datatype.Time:
                    return Time.MaxValue;
                case Datatype.Date:
                    return Date.MaxValue;
                case Datatype.DateTime:
                    return new System.DateTime(2155, 12, 31, 23, 59, 59);
                case Datatype.Color:
                    return Color.MaxValue;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Casts a computed number into the given datatype (integers are rounded, one bit is true for everything but 0)
        /// </summary>
        public static Value Cast(double value, Datatype dataType)
        {
            if (dataType == Datatype.OneBit)
            {
                // 0 and -0 give false. NaN also gives false, because Math.Abs(NaN) >
                // double.Epsilon is false.
                return Create(Math.Abs(value) > double.Epsilon, dataType);
            }
            // Rounding happens here with AwayFromZero, so 2.5 becomes 3 and -2.5 becomes -3.
            // Without it, the Convert.ChangeType call inside Create would round 2.5 to even and
            // give 2.
            return Create(dataType.IsInteger() ? Math.Round(value, MidpointRounding.AwayFromZero) : value, dataType);
        }

        public static Value Parse(string value, Datatype dataType)
        {
            // With Any the raw string is kept as it is; every other datatype goes through XmlValue
            // with the mapped CLR type.
            return dataType == Datatype.Any
                ? Create(value, dataType)
                : Create(value.XmlValue(TypeExtensions.TypeFactory.GetFor(dataType)), dataType);
        }

        public static bool TryParse(string value, Datatype dataType, out Value result)
        {
            // Any exception from parsing or converting is swallowed, and false is returned with a
            // null result.
            try
            {
                result = Parse(value, dataType);
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        public T As<T>()
        {
            // A null value reads as default(T), so an unset value reads as 0 or false for value
            // types.
            if (TheValue == null)
            {
                return default(T);
            }
            if (TheValue is T)
            {
                return (T)TheValue;
            }
            // Enum.ToObject accepts only integral values, so a boxed double in an enum read
            // throws.
            if (typeof(T).IsEnum)
            {
                return (T)Enum.ToObject(typeof(T), TheValue);
            }
            // A value that cannot be converted makes ChangeType throw InvalidCastException.
            return (T)Convert.ChangeType(TheValue, typeof(T), CultureInfo.InvariantCulture);
        }

        public Value AsOld()
        {
            // The flag changes on this same instance, so every holder of the reference sees it.
            // Call Clone first to keep a separate flag.
            IsNew = false;
            return this;
        }

        public Value AsNew()
        {
            IsNew = true;
            return this;
        }

        public Value Clone()
        {
            return new Value(TheValue, DataType) { IsNew = IsNew };
        }

        /// <summary>
        /// The logical inverse of a one bit value; other values stay as they are
        /// </summary>
        public Value Inverted()
        {
            // A new instance comes back only for bool values; any other value returns this same
            // reference.
            return TheValue is bool ? new Value(!(bool)TheValue, DataType) { IsNew = IsNew } : this;
        }

        private static Datatype DatatypeOf(object value)
        {
            if (value is bool) return Datatype.OneBit;
            if (value is byte) return Datatype.OneByteUnsigned;
            if (value is sbyte) return Datatype.OneByteSigned;
            if (value is ushort) return Datatype.TwoByteUnsigned;
            if (value is short) return Datatype.TwoByteSigned;
            if (value is uint) return Datatype.FourByteUnsigned;
            if (value is int) return Datatype.FourByteSigned;
            // Doubles map to FourByteFloat, never TwoByteFloat. Types not listed here, such as
            // long, decimal or string, fall to Any.
            if (value is double || value is float) return Datatype.FourByteFloat;
            if (value is Time) return Datatype.Time;
            if (value is Date) return Datatype.Date;
            if (value is System.DateTime) return Datatype.DateTime;
            if (value is Color) return Datatype.Color;
            return Datatype.Any;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Value;
            // object.Equals compares the boxed values by type and value, so int 1 and byte 1 are
            // not equal, while two values with equal content but different datatypes are.
            return !ReferenceEquals(other, null) && Equals(TheValue, other.TheValue);
        }

        public override int GetHashCode()
        {
            // The hash follows TheValue alone, which keeps it consistent with Equals.
            return TheValue != null ? TheValue.GetHashCode() : 0;
        }

        public static bool operator ==(Value left, Value right)
        {
            // Static object.Equals is used here: two nulls are equal, one null is unequal, and
            // otherwise Value.Equals decides.
            return Equals(left, right);
        }

        public static bool operator !=(Value left, Value right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return TheValue != null ? TheValue.ToString() : "<null>";
        }
    }
}
