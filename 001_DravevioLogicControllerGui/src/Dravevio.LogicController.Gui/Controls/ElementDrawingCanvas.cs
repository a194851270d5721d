/*
 * Draws a worksheet canvas. The Zoom percentage becomes a LayoutTransform scale, and the raster
 * grid is drawn when GridEnabled is set. The ICanvasDrawing objects in Drawings, such as links
 * still being drawn, are then drawn in OnRender. Because OnRender content lies under a panel's
 * children, the grid and drawings appear beneath the items.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// The surface of a worksheet: lays the items out at their positions, scaled by the zoom (percent), with the raster
    /// grid and the figures of a running drag (links being drawn) beneath them
    /// </summary>
    public class ElementDrawingCanvas : Canvas
    {
        public static readonly DependencyProperty MessageBusProperty =
            DependencyProperty.Register("MessageBus", typeof(IMessageBus), typeof(ElementDrawingCanvas), new PropertyMetadata(null));

        /// <summary>
        /// AffectsRender makes switching the grid on or off redraw the canvas.
        /// </summary>
        public static readonly DependencyProperty GridEnabledProperty =
            DependencyProperty.Register("GridEnabled", typeof(bool), typeof(ElementDrawingCanvas), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Zoom is a percentage.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(int), typeof(ElementDrawingCanvas), new PropertyMetadata(ViewModel.ZoomInfo.DefaultZoom, OnZoomChanged));

        /// <summary>
        /// Adding to this list does not trigger a redraw; the drawings appear at the canvas's next
        /// render.
        /// </summary>
        private readonly List<ICanvasDrawing> _drawings = new List<ICanvasDrawing>();

        public IMessageBus MessageBus
        {
            get { return (IMessageBus)GetValue(MessageBusProperty); }
            set { SetValue(MessageBusProperty, value); }
        }

        public bool GridEnabled
        {
            get { return (bool)GetValue(GridEnabledProperty); }
            set { SetValue(GridEnabledProperty, value); }
        }

        public int Zoom
        {
            get { return (int)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public IList<ICanvasDrawing> Drawings
        {
            get { return _drawings; }
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Percent to scale factor: 150 gives 1.5. A LayoutTransform scales the canvas's layout
            // size as well, not just how it is drawn.
            var scale = (int)e.NewValue / 100d;
            ((ElementDrawingCanvas)d).LayoutTransform = new ScaleTransform(scale, scale);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (GridEnabled)
            {
                var pen = new Pen(Brushes.LightGray, 0.5);
                // Lines start one raster step in, not at 0, and stop before the edge; both loops
                // use the same Raster.Size spacing.
                for (double x = Raster.Size; x < ActualWidth; x += Raster.Size)
                {
                    dc.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
                }

                for (double y = Raster.Size; y < ActualHeight; y += Raster.Size)
                {
                    dc.DrawLine(pen, new Point(0, y), new Point(ActualWidth, y));
                }
            }

            // Drawings are drawn after the grid, so they cover its lines.
            _drawings.ForEach(drawing => drawing.Draw(dc));
        }
    }
}
