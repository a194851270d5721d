/*
 * Classifies Datatype values. The two float widths count as float, a fixed list of sub-byte,
 * signed and unsigned types counts as integer, and any other value is neither.
 */
using System.Linq;

namespace Dravevio.LogicController.Extensions
{
    public static class DataTypeExtensions
    {
        public static bool IsFloat(this Datatype dataType)
        {
            return dataType == Datatype.FourByteFloat || dataType == Datatype.TwoByteFloat;
        }

        /// <summary>
        /// A null nullable gives false; otherwise the non-nullable overload decides.
        /// </summary>
        public static bool IsInteger(this Datatype? dataType)
        {
            return dataType != null && dataType.Value.IsInteger();
        }

        public static bool IsInteger(this Datatype dataType)
        {
            // Builds the array on each call and searches it linearly with LINQ Contains.
            return new[]
                {
                    Datatype.TwoBit,
                    Datatype.FourBit,
                    Datatype.FourByteSigned,
                    Datatype.FourByteUnsigned,
                    Datatype.OneByteSigned,
                    Datatype.OneByteUnsigned,
                    Datatype.TwoByteSigned,
                    Datatype.TwoByteUnsigned
                }.Contains(dataType);
        }
    }
}
