/*
 * Packs a connection point's visibility, inversion, has-value flag and a DPT index into one byte,
 * and unpacks it again. Bits 0–2 hold the flags and bits 3–7 the index.
 */
namespace Dravevio.LogicController.Download
{
    public struct ConnectionPointBitField
    {
        private const byte VisibilityFlag = 1;
        private const byte InvertedFlag = 2;
        private const byte HasValueFlag = 4;

        private readonly byte _value;

        public ConnectionPointBitField(bool isVisible, bool isInverted, bool hasValue = false, int dptIndex = 0)
        {
            _value = (byte) (isVisible ? VisibilityFlag : 0);
            _value |= (byte) (isInverted ? InvertedFlag : 0);
            _value |= (byte) (hasValue ? HasValueFlag : 0);
            // Only indexes 0–31 fit in the top five bits; the cast drops higher bits. Example:
            // visible, inverted, index 2 gives 1 | 2 | 16 = 19.
            _value |= (byte) (dptIndex << 3);
        }

        public static explicit operator byte(ConnectionPointBitField bitField)
        {
           return bitField._value;
        }

        public bool IsVisible => (_value & VisibilityFlag) != 0;
        public bool IsInverted => (_value & InvertedFlag) != 0;
        public byte DptIndex => (byte) (_value >> 3);

        public override string ToString()
            => $"{(IsVisible ? "v" : "-")}|{(IsInverted ? "i" : "-")}|{(HasValue ? "h" : "-")} dpt={DptIndex}";

        public bool HasValue => (_value & HasValueFlag) != 0;

        /// <summary>
        /// Rebuilds the field from a byte produced by the explicit byte conversion.
        /// </summary>
        public ConnectionPointBitField(byte value)
        {
            _value = value;
        }
    }
}
