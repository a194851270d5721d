/*
 * Drawing grid of 15 units with a padding of two cells, plus snapping of values and points to the
 * nearest grid line.
 */
namespace Dravevio.LogicController.Gui
{
    using System;
    using System.Windows;

    public static class Raster
    {
        public static int Size
        {
            get
            {
                return 15;
            }
        }

        public static int Padding
        {
            get
            {
                return Size * 2;
            }
        }

        public static double Snap(double position)
        {
            // Halves round away from zero: 22.5 / 15 = 1.5 rounds to 2, giving 30, and -22.5 gives
            // -30.
            return System.Math.Round(position / Size, MidpointRounding.AwayFromZero) * Size;
        }

        public static Point Snap(Point point)
        {
            var x = Math.Round(point.X / Size, MidpointRounding.AwayFromZero) * Size;
            var y = Math.Round(point.Y / Size, MidpointRounding.AwayFromZero) * Size;
            // Unlike the double overload, the point overload clamps negative results to 0, so
            // (-20, 8) becomes (0, 15).
            return new Point(Math.Max(0d, x), Math.Max(0d, y));
        }
    }
}
