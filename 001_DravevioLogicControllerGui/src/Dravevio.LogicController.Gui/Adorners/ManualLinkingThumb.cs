/*
 * A small thumb control that sits on one end of a link's draggable segment and drives its
 * movement. The constructor picks a resize cursor for the allowed axis, sets the cross-axis
 * offsets, and applies the link's "Link.Relink.Thumb" style or a default blue 8x8 square. On drag
 * start it records the point's position. Each drag delta pins the link's size and moves the point
 * through DragableLinePoint.Move; if anything moved, the thumb repositions itself and calls the
 * moved callback. On drag completion it passes the recorded start and the current point to the
 * finish callback.
 */
namespace Dravevio.LogicController.Gui.Adorners
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Dravevio.LogicController.Properties;
    using Dravevio.LogicController.Gui.Controls;

    using Thumb = System.Windows.Controls.Primitives.Thumb;

    public class ManualLinkingThumb : Thumb
    {
        private readonly DragableLinePoint _point;
        private readonly Link _adornedLink;
        private readonly Action _moved;
        private readonly Action<Point, Point> _onFinish;

        private Point _started;
        private double _widthOffset;
        private double _heightOffset;
        private readonly ControlEventGuard _events;

        public ManualLinkingThumb(
            DragableLinePoint point,
            Link adornedLink,
            Action<Point, Point> onFinish = null,
            Action moved = null)
        {
            this._point = point;
            this._adornedLink = adornedLink;
            // Missing callbacks become no-ops, so the handlers call them without null checks.
            this._moved = moved ?? (() => { });
            this._onFinish = onFinish ?? ((_, __) => { });

            // Horizontal shows a left-right cursor; every other value shows an up-down cursor.
            this.Cursor = point.Direction == DragableLinePoint.Directions.Horizontal ? Cursors.SizeWE : Cursors.SizeNS;
            this.BuildOffsets(point);
            this.ApplyStyle();

            this._events = new ControlEventGuard(this).WithLoaded(this.UpdatePosition, true)
                  .WithDragStarted(
                      () =>
                          {
                              // Captured before any delta is applied, so the finish callback gets
                              // the point's position before the drag as well as where it ended.
                              this._started = this._point.Point;
                          },
                      true)
                  .WithDragCompleted(
                      () =>
                      this._onFinish(this._started, point.Point),
                      true)
                  .WithDragDelta(this.OnDragDelta, true)
                  .Run();
        }

        /// <summary>
        /// The axis of movement always gets a 2-unit offset, while the cross axis gets one only on
        /// the end chosen by MakeOffsetIndex; Directions.Any throws.
        /// </summary>
        private void BuildOffsets(DragableLinePoint point)
        {
            switch (point.Direction)
            {
                case DragableLinePoint.Directions.Horizontal:
                    this._widthOffset = 2;
                    this._heightOffset = point.IsOffsetRelevant ? 2 : 0;
                    break;
                case DragableLinePoint.Directions.Vertical:
                    this._heightOffset = 2;
                    this._widthOffset = point.IsOffsetRelevant ? 2 : 0;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs args)
        {
            this.EnforceSize();
            if (_point.Move(args.HorizontalChange, args.VerticalChange))
            {
                this.UpdatePosition();
                this._moved();
            }
        }

        private void EnforceSize()
        {
            // A NaN size means the link sizes itself automatically; fixing it to the current
            // desired size pins the link's size before its route changes.
            if (this._adornedLink.Width.Equals(Double.NaN))
            {
                this._adornedLink.Width = this._adornedLink.DesiredSize.Width;
            }

            if (this._adornedLink.Height.Equals(Double.NaN))
            {
                this._adornedLink.Height = this._adornedLink.DesiredSize.Height;
            }
        }

        public void UpdatePosition()
        {
            // Point coordinates are doubled and the thumb is centred on them; a point at (50, 20)
            // with an 8x8 thumb gives x 96 and y 36, and negative results are clamped to 0.
            var x = this._point.Point.X * 2 - this.ActualWidth / 2;
            var y = this._point.Point.Y * 2 - this.ActualHeight / 2;

            var location = new Size(Math.Max(0, x), Math.Max(0, y));
            // Continuing the example for a Horizontal handle without the cross offset, the arrange
            // rectangle is (-4 + 2, -4 + 0) with size 104x44.
            this.Arrange(new Rect(-this.Width / 2 + _widthOffset, -this.Height / 2 + _heightOffset, Math.Max(0, location.Width + this.Width), Math.Max(0, location.Height + this.Height)));
        }

        private void ApplyStyle()
        {
            // A null result, meaning the key was not found from the link's resource scope, falls
            // back to the default style.
            var style = (Style)this._adornedLink.TryFindResource("Link.Relink.Thumb");
            if (style != null)
            {
                this.Style = style;
            }
            else
            {
                this.ApplyDefaultStyle();
            }
        }

        private void ApplyDefaultStyle()
        {
            this.Height = 8;
            this.Width = 8;
            this.Opacity = 1;
            this.BorderBrush = Brushes.Black;
            this.Background = new SolidColorBrush(Colors.MediumBlue);
        }
    }
}
