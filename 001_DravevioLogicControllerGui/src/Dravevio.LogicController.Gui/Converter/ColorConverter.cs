namespace Dravevio.LogicController.Gui.Converter
{
    using System.Windows.Media;

    /// <summary>
    /// Converts the colours of the editor to the RGB number of a KNX colour (0x00RRGGBB) and to the text "#RRGGBB".
    /// </summary>
    public static class ColorConverter
    {
        public static string ColorToString(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        public static string ColorToString(uint value)
        {
            return ColorToString(UintToColor(value));
        }

        public static uint ColorToUint(Color color)
        {
            // Alpha is dropped. R 0x12, G 0x34, B 0x56 give 0x00123456 and "#123456".
            return (uint)(color.R << 16 | color.G << 8 | color.B);
        }

        public static Color UintToColor(uint value)
        {
            // Each cast keeps the low 8 bits, so the top byte of value is ignored.
            return Color.FromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }
    }
}
