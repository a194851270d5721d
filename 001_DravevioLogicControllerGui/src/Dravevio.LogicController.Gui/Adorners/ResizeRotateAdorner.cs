/*
 * Gives a selected layout element drag handles: a thumb centered on its lower right corner that
 * resizes it and a thumb centered above its top edge that rotates it. Which thumbs exist comes
 * from attached Element properties on the first Grid inside the adorned element that has resize or
 * rotate enabled. While a thumb is dragged, the element is changed directly so the view follows
 * the mouse. When the drag ends, the start value kept at DragStarted and the final value go into a
 * command from the ICommandCreator, which runs only if CanExecute succeeds.
 */
namespace Dravevio.LogicController.Gui.Adorners
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    using Dravevio.LogicController.Gui.Behaviors;
    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.Gui.UndoRedo;

    /// <summary>
    /// Thumbs on a selected layout element: one at its lower right corner resizes it (as its template's
    /// Element.ResizeEnabled / ResizeDirection allow), one above it rotates it (Element.RotateEnabled); each drag ends in
    /// an undoable command
    /// </summary>
    public class ResizeRotateAdorner : Adorner
    {
        /// <summary>
        /// Width and height of each thumb, in the adorned element's units.
        /// </summary>
        private const double ThumbSize = 8;
        /// <summary>
        /// How far above the element's top edge the rotate thumb sits.
        /// </summary>
        private const double RotateThumbDistance = 16;

        private readonly IVisualLayoutElement _element;
        private readonly ICommandCreator _commandCreator;
        /// <summary>
        /// Holds the thumbs; VisualChildrenCount and GetVisualChild expose it so that WPF renders
        /// them and hit-tests them.
        /// </summary>
        private readonly VisualCollection _visualChildren;
        private readonly Thumb _resizeThumb;
        private readonly Thumb _rotateThumb;
        /// <summary>
        /// Stays None when resizing is not enabled; in that case no resize thumb is created and
        /// _resizeThumb stays null.
        /// </summary>
        private readonly ResizeDirections _directions;
        /// <summary>
        /// Position and size of the element when the resize drag started; it becomes the command's
        /// old value.
        /// </summary>
        private Rect _startRect;
        /// <summary>
        /// Rotation angle when the rotate drag started; it becomes the command's old value.
        /// </summary>
        private double _startAngle;

        public ResizeRotateAdorner(FrameworkElement adornedElement, IVisualLayoutElement element, ICommandCreator commandCreator)
            : base(adornedElement)
        {
            _element = element;
            _commandCreator = commandCreator;
            _visualChildren = new VisualCollection(this);

            // Only a Grid with resize or rotate enabled is taken, so a template that enables just
            // one of them is still found; template is null when no Grid qualifies.
            var template = adornedElement.FindVisualChild<Grid>(grid => Element.GetResizeEnabled(grid) || Element.GetRotateEnabled(grid));
            _directions = template != null && Element.GetResizeEnabled(template) ? Element.GetResizeDirection(template) : ResizeDirections.None;

            if (_directions != ResizeDirections.None)
            {
                // The cursor shows the allowed directions: diagonal for both, left-right for
                // Horizontal only, up-down for Vertical only.
                _resizeThumb = CreateThumb(_directions == ResizeDirections.All ? Cursors.SizeNWSE : _directions == ResizeDirections.Horizontal ? Cursors.SizeWE : Cursors.SizeNS);
                _resizeThumb.DragStarted += (sender, args) => _startRect = new Rect(_element.Position, new Size(_element.Width, _element.Height));
                _resizeThumb.DragDelta += OnResizeDelta;
                // The element has already been resized live by OnResizeDelta; the new rect snaps
                // width and height to the raster but keeps the current position.
                _resizeThumb.DragCompleted += (sender, args) => Run(_commandCreator.Create<ResizeElementCommand, IVisualLayoutElement, Rect, Rect>(
                    _element, _startRect, new Rect(_element.Position, new Size(Raster.Snap(_element.Width), Raster.Snap(_element.Height)))));
            }

            if (template != null && Element.GetRotateEnabled(template))
            {
                _rotateThumb = CreateThumb(Cursors.Hand);
                _rotateThumb.DragStarted += (sender, args) => _startAngle = _element.RotationAngle;
                _rotateThumb.DragDelta += OnRotateDelta;
                // The command gets the rounded angle that OnRotateDelta has already applied.
                _rotateThumb.DragCompleted += (sender, args) => Run(_commandCreator.Create<RotateElementCommand, IVisualLayoutElement, double, double>(
                    _element, _startAngle, _element.RotationAngle));
            }
        }

        private Thumb CreateThumb(Cursor cursor)
        {
            var thumb = new Thumb { Width = ThumbSize, Height = ThumbSize, Cursor = cursor, Background = Brushes.White, BorderBrush = Brushes.Black };
            _visualChildren.Add(thumb);
            return thumb;
        }

        /// <summary>
        /// Executes the command only if CanExecute reports success; otherwise the element keeps the
        /// size or angle it got during the drag.
        /// </summary>
        private static void Run(IUndoableCommand command)
        {
            if (command.CanExecute().Success)
            {
                command.Execute();
            }
        }

        /// <summary>
        /// Adds the drag change along each allowed axis and clamps the result at the element's
        /// minimum. Example: width 40, HorizontalChange -30, MinWidth 20 gives 20, not 10.
        /// </summary>
        private void OnResizeDelta(object sender, DragDeltaEventArgs args)
        {
            if (_directions.HasFlag(ResizeDirections.Horizontal))
            {
                _element.Width = Math.Max(_element.MinWidth, _element.Width + args.HorizontalChange);
            }

            if (_directions.HasFlag(ResizeDirections.Vertical))
            {
                _element.Height = Math.Max(_element.MinHeight, _element.Height + args.VerticalChange);
            }

            // Re-arranges the thumbs so the resize thumb follows the new lower right corner.
            InvalidateArrange();
        }

        /// <summary>
        /// Sets the angle from the mouse position instead of the drag delta: it takes the angle
        /// from straight up to the line from the element's center to the mouse.
        /// </summary>
        private void OnRotateDelta(object sender, DragDeltaEventArgs args)
        {
            var center = new Point(_element.Width / 2, _element.Height / 2);
            var mouse = AdornedElement.PointFromScreen(Behaviors.Mouse.Position);
            // Vector.AngleBetween returns -180 to 180 degrees, positive clockwise on screen
            // because y points down. Mouse right of the center gives 90; mouse left of it gives
            // -90.
            var angle = Vector.AngleBetween(new Vector(0, -1), mouse - center);
            // Negative angles are shifted into 0 to 360 and the result is rounded to whole
            // degrees, so -90 becomes 270.
            _element.RotationAngle = Math.Round(angle < 0 ? angle + 360 : angle);
        }

        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_resizeThumb != null)
            {
                // Centers the thumb on the corner. Example: with width 100 and height 50, the
                // thumb spans 96 to 104 horizontally and 46 to 54 vertically.
                _resizeThumb.Arrange(new Rect(_element.Width - ThumbSize / 2, _element.Height - ThumbSize / 2, ThumbSize, ThumbSize));
            }

            if (_rotateThumb != null)
            {
                // Centers the thumb horizontally and places its top 16 above the element, so it
                // ends 8 above the top edge.
                _rotateThumb.Arrange(new Rect(_element.Width / 2 - ThumbSize / 2, -RotateThumbDistance, ThumbSize, ThumbSize));
            }

            return finalSize;
        }
    }
}
