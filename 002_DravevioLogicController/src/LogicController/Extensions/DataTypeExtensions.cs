using System.Linq;

namespace Dravevio.LogicController.Extensions
{
    public static class DataTypeExtensions
    {
        public static bool IsFloat(this Datatype typi)
        {
            return typi == Datatype.FourByteFloat || typi == Datatype.TwoByteFloat;
        }

        public static bool IsInteger(this Datatype? typi)
        {
            return typi != null && typi.Value.IsInteger();
        }

        public static bool IsInteger(this Datatype typi)
        {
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
                }.Contains(typi);
        }
    }
}
