/*
 * Gives the bit width of a com object for each concrete datatype. All lists the distinct widths in
 * ascending order, and every width that For returns is one of them.
 */
using System.Collections.Generic;

namespace Dravevio.LogicController
{
    /// <summary>
    /// The sizes in bit of the com objects of each <see cref="Datatype"/>
    /// </summary>
    public static class BitSize
    {
        public static IEnumerable<int> All
        {
            // A new array is built on every read, so a caller cannot change the list that other
            // callers see.
            get { return new[] { 1, 2, 4, 8, 16, 24, 32, 64 }; }
        }

        public static int For(Datatype dataType)
        {
            switch (dataType)
            {
                case Datatype.OneBit:
                    return 1;
                case Datatype.TwoBit:
                    return 2;
                case Datatype.FourBit:
                    return 4;
                case Datatype.OneByteUnsigned:
                case Datatype.OneByteSigned:
                    return 8;
                case Datatype.TwoByteUnsigned:
                case Datatype.TwoByteSigned:
                case Datatype.TwoByteFloat:
                    return 16;
                // These three datatypes are three bytes wide, so they share the 24-bit case.
                case Datatype.Time:
                case Datatype.Date:
                case Datatype.Color:
                    return 24;
                case Datatype.FourByteUnsigned:
                case Datatype.FourByteSigned:
                case Datatype.FourByteFloat:
                    return 32;
                case Datatype.DateTime:
                    return 64;
                // Datatype.Any, and any datatype not listed above, has no fixed width and throws
                // ArgumentOutOfRangeException.
                default:
                    throw new System.ArgumentOutOfRangeException("dataType", dataType, null);
            }
        }
    }
}
