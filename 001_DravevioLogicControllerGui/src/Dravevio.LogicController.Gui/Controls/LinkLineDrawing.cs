/*
 * Draws a straight line from From to To with a filled triangular arrowhead at To, rotated to the
 * line's direction. The arrowhead is left out when the line is 15 units long or shorter.
 */
using System.Windows;
using System.Windows.Media;

namespace Dravevio.LogicController.Gui.Controls
{
    // Zeichnet einen Link mit Endpfeil
    public class LinkLineDrawing : ICanvasDrawing
    {
        public LinkLineDrawing()
        {
            Pen = new Pen(Brushes.Black, 2.0);

            ArrowSize = 7;
        }

        public double ArrowSize { get; set; }

        public Pen Pen { get; set; }

        public Point From { get; set; }
        public Point To { get; set; }
        public void Draw(DrawingContext dc)
        {
            var line = To - From;
            if (line.Length > 15)
            {
                // Signed angle in degrees from the positive x axis to the line; for From (0,0) and
                // To (0,50), it is 90, turning the arrow to point down.
                var angle = Vector.AngleBetween(new Point(To.X + 100, To.Y) - To, line);

                dc.PushTransform(new RotateTransform(angle, To.X, To.Y));
                // The head is always filled black, whatever brush Pen uses.
                dc.DrawGeometry(Brushes.Black, null, BuildArrowHead());
                dc.Pop();
            }

            dc.DrawLine(Pen, From, To);
        }

        /// <summary>
        /// Triangle with its tip at To pointing along positive x, its base ArrowSize behind and
        /// ArrowSize to either side. With size 7, the corners are (To.X-7, To.Y-7) and (To.X-7,
        /// To.Y+7). Draw rotates it.
        /// </summary>
        private PathGeometry BuildArrowHead()
        {
            var segments = new[]
            {
                new LineSegment(new Point(To.X - ArrowSize, To.Y - ArrowSize), true),
                new LineSegment(new Point(To.X - ArrowSize, To.Y + ArrowSize), true)
            };

            var figure = new PathFigure(To, segments, true);
            return new PathGeometry(new[] {figure});
        }
    }
}
