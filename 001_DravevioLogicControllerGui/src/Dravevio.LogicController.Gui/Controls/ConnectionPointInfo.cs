/*
 * Holds the drawing data of one connection point on an element control: an 8 by 8 rectangle whose
 * location the control sets, the measured size of the point's name, and a brush chosen by the
 * point's current datatype. SetAbsolutePosition passes the point's worksheet position on to the
 * in- or out-point model.
 */
using System.Windows;
using System.Windows.Media;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Where an element control draws one of its connection points, and its name
    /// </summary>
    public class ConnectionPointInfo
    {
        public const double PointWidth = 8;
        public const double PointHeight = 8;
        /// <summary>
        /// Font size used to measure the name text.
        /// </summary>
        private const double TextFontSize = 7;

        private Rect _boundingRect;

        public ConnectionPointInfo(IVisualConnectionPoint connector)
        {
            Connector = connector;
            // Starts at the origin with the point's size; SetTopLeft later moves it without
            // changing the size.
            _boundingRect = new Rect(PointSize);
            // The name is measured once, from the name the connector has at construction.
            TextSize = TextMeasure.Measure(Text, TextFontSize, null, null);
        }

        public IVisualConnectionPoint Connector { get; private set; }

        public string Text
        {
            get { return Connector.Name; }
        }

        public Size TextSize { get; private set; }

        public Size PointSize
        {
            get { return new Size(PointWidth, PointHeight); }
        }

        public Rect BoundingRect
        {
            get { return _boundingRect; }
        }

        public Brush DataTypeColor
        {
            get
            {
                // Datatypes are grouped into colors: bit types green, float types orange, time and
                // date types purple, Color crimson, Any gray, and all other types royal blue.
                switch (Connector.CurrentDataType)
                {
                    case Datatype.OneBit:
                    case Datatype.TwoBit:
                    case Datatype.FourBit:
                        return Brushes.ForestGreen;
                    case Datatype.TwoByteFloat:
                    case Datatype.FourByteFloat:
                        return Brushes.DarkOrange;
                    case Datatype.Time:
                    case Datatype.Date:
                    case Datatype.DateTime:
                        return Brushes.MediumPurple;
                    case Datatype.Color:
                        return Brushes.Crimson;
                    case Datatype.Any:
                        return Brushes.Gray;
                    default:
                        return Brushes.RoyalBlue;
                }
            }
        }

        public void SetTopLeft(Point topLeft)
        {
            // Rect is a struct, so the field itself is changed; only the location moves and the
            // size stays 8 by 8.
            _boundingRect.Location = topLeft;
        }

        /// <summary>
        /// Tells the point where it stands on the worksheet: its links are routed to there
        /// </summary>
        public void SetAbsolutePosition(Point position)
        {
            // The connector must be either an in point or an out point; any other kind fails at
            // the cast to IVisualOutPoint with an InvalidCastException.
            var inPoint = Connector as IVisualInPoint;
            if (inPoint != null)
            {
                inPoint.Position = position;
            }
            else
            {
                ((IVisualOutPoint)Connector).Position = position;
            }
        }
    }
}
