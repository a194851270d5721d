/*
 * Draws a translucent selection rectangle over a DiagramPanel while the left button is dragged
 * across empty space, and selects the items the rectangle covers. Once the panel has loaded, the
 * behavior adds a private adorner to the panel's adorner layer, and the adorner listens to the
 * panel's mouse events. Mouse down on empty canvas records the start point, clears the selection
 * in extended or multiple mode, captures the mouse and raises _flag. Each move with the button
 * held updates the end point, redraws the band and re-evaluates every item. Button up resets both
 * points, releases capture and clears _flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;
using Dravevio.LogicController.Gui.Controls;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class RubberBandBehavior : Behavior<DiagramPanel>
    {

        /// <summary>
        /// Guards the panel's Loaded event. It is built once and kept if the behavior attaches
        /// again; the Loaded handler is enabled on attach and disabled on detach.
        /// </summary>
        private ControlEventGuard _events;

        protected override void OnAttached()
        {
            if (_events == null)
            {
                _events = new ControlEventGuard(AssociatedObject)
                    .WithLoaded(AssociatedObject_Loaded, false)
                    .Run();
            }

            _events.EnableLoaded();

            base.OnAttached();
        }

        private void AssociatedObject_Loaded()
        {
            // Each call creates a new adorner and adds it to the panel's adorner layer.
            var adorner = new RubberBandAdorner(AssociatedObject);

            var layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
            layer.Add(adorner);
        }

        protected override void OnDetaching()
        {
            _events.DisableLoaded();

            base.OnDetaching();
        }

        /// <summary>
        /// _startpoint and _currentpoint are in canvas coordinates. _flag is true only while a band
        /// is being dragged. _viewer and _scrollbar are looked up on the first move and cached
        /// after that.
        /// </summary>
        private class RubberBandAdorner : Adorner
        {
            private Point _startpoint;
            private Point _currentpoint;
            private readonly Brush _brush;
            private bool _flag;
            private ScrollViewer _viewer;
            private ScrollBar _scrollbar;
            private readonly Canvas _canvas;

            public RubberBandAdorner(UIElement adornedElement)
                : base(adornedElement)
            {
                // The adorner is not hit-test visible, so it takes no mouse input away from the
                // panel beneath it; it subscribes to the panel's events instead.
                IsHitTestVisible = false;
                adornedElement.MouseMove += adornedElement_PreviewMouseMove;
                adornedElement.MouseLeftButtonDown += adornedElement_PreviewMouseLeftButtonDown;
                adornedElement.PreviewMouseLeftButtonUp += adornedElement_PreviewMouseLeftButtonUp;

                _brush = new SolidColorBrush(SystemColors.HighlightColor);
                _brush.Opacity = 0.2;
                _canvas = ((DiagramPanel)AdornedElement).Canvas;
            }

            private void adornedElement_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                DisposeRubberBand();
            }

            private void adornedElement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                var itemsControl = ((DiagramPanel)AdornedElement);
                // A null result from FromPoint means the press landed on empty space rather than
                // on an item; only then can a band start.
                if (itemsControl.FromPoint(e.GetPosition(itemsControl)) == null)
                {
                    // The screen mouse position is converted into canvas coordinates, and the band
                    // starts only if that point lies within the canvas bounds.
                    _startpoint = _canvas.PointFromScreen(Mouse.Position);

                    if (_canvas.Bounds().Contains(_startpoint))
                    {
                        if (itemsControl.SelectedItems != null)
                        {
                            if (itemsControl.SelectionMode == SelectionMode.Extended ||
                                itemsControl.SelectionMode == SelectionMode.Multiple)
                            {
                                // In single selection mode the existing selection is kept.
                                itemsControl.SelectedItems.Clear();
                            }
                        }

                        // Capturing the mouse keeps move and button-up events coming to the panel
                        // even when the pointer leaves it.
                        System.Windows.Input.Mouse.Capture(itemsControl);
                        _flag = true;
                    }
                }
            }

            /// <summary>
            /// Clamps the pointer position to the canvas. Example: on a canvas 800 wide and 600
            /// high, a pointer at (-20, 650) becomes (0, 600).
            /// </summary>
            private Point GetCurrentValidPoint()
            {
                var point = _canvas.PointFromScreen(Mouse.Position);

                // bring coordinates inside
                var x = Math.Max(0, point.X);
                x = Math.Min(x, _canvas.ActualWidth);

                var y = Math.Max(0, point.Y);
                y = Math.Min(y, _canvas.ActualHeight);

                point = new Point(x, y);

                return point;
            }

            private void adornedElement_PreviewMouseMove(object sender, MouseEventArgs e)
            {
                const int scrollfactor = 50;
                // Nothing happens unless the left button is held and a band was started on empty
                // space.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (_flag)
                    {
                        // get the final point
                        _currentpoint = GetCurrentValidPoint();

                        var selector = AdornedElement as Selector;

                       // auto scrolling code goes here
                     
                        if (_viewer == null)
                        {
                            // Finds the first ScrollViewer in the panel's visual tree, then the
                            // first ScrollBar inside that viewer.
                            _viewer = selector.FindVisualChild<ScrollViewer>();
                        }

                        if (_scrollbar == null)
                        {
                            _scrollbar = _viewer.FindVisualChild<ScrollBar>();
                        }

                        // Shifts the start point by scrollfactor when the end point lies beyond
                        // the panel's height, the vertical offset is below the panel's height and
                        // the scroll bar is visible. Example: a start Y of 300 becomes 250 on each
                        // such move. The mirrored case above the top edge adds 50 instead.
                        if (selector.Items.Count > 0)
                        {
                            if (_currentpoint.Y > ((FrameworkElement)AdornedElement).ActualHeight
                                && _viewer.VerticalOffset < selector.ActualHeight
                                && _scrollbar.Visibility == Visibility.Visible)
                            {
                                _startpoint.Y -= scrollfactor; // to cope with the unselect effect of the listbox
                            }
                            else if (_currentpoint.Y < 0 && (_viewer.VerticalOffset > 0)
                                     && _scrollbar.Visibility == Visibility.Visible)
                            {
                                _startpoint.Y += scrollfactor; // to cope with the unselect effect of the listbox
                            }
                        }

                        // auto scrolling code ends here

                        InvalidateVisual();

                        // Every item is re-evaluated on each move, so an item drops out of the
                        // selection when the band shrinks away from it. Elements are tested by
                        // rectangle overlap with their container; links are tested against their
                        // path geometry.
                        foreach (var model in selector.Items)
                        {
                            if (model is IVisualElement)
                            {
                                ListBoxItem item = selector.ItemContainerGenerator.ContainerFromItem(model) as ListBoxItem;
                                SetSelection(item, item);
                            }
                            else if (model is IVisualLink)
                            {
                                var item = selector.ItemContainerGenerator.ContainerFromItem(model) as DiagramItem;
                                var path = item.FindVisualChild<Path>();

                                // A link is selected when its stroke, widened by a black pen of
                                // thickness 2, intersects the band, lies fully inside it or fully
                                // contains it.
                                var rectanglegeo = new RectangleGeometry(new Rect(_startpoint, _currentpoint));
                                var result = path.Data.StrokeContainsWithDetail(new Pen(Brushes.Black, 2), rectanglegeo);
                                item.IsSelected = (result == IntersectionDetail.Intersects ||
                                                   result == IntersectionDetail.FullyContains ||
                                                   result == IntersectionDetail.FullyInside);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The item's top-left corner is transformed into canvas coordinates, so the band and
            /// the item rectangle are compared in the same space. A Rect built from two points
            /// normalizes the drag direction: start (100,100) and current (40,60) give x 40, y 60,
            /// width 60, height 40.
            /// </summary>
            private void SetSelection(ListBoxItem item, FrameworkElement elementWithSize)
            {
                var p = item.TransformToAncestor(_canvas).Transform(new Point(0, 0));
                var rect = new Rect(_startpoint, _currentpoint);
                var itemRect = new Rect(p.X, p.Y, elementWithSize.ActualWidth, elementWithSize.ActualHeight);

                if (rect.IntersectsWith(itemRect))
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }


            /// <summary>
            /// The adorner draws in the adorned panel's coordinate space, so both canvas points are
            /// translated into it first. Nothing is drawn while no band is active.
            /// </summary>
            protected override void OnRender(DrawingContext drawingContext)
            {
                if (_flag)
                {
                    var startpoint = _canvas.TranslatePoint(_startpoint, AdornedElement);
                    var currentpoint = _canvas.TranslatePoint(_currentpoint, AdornedElement);

                    var rect = new Rect(startpoint, currentpoint);
                    drawingContext.DrawGeometry(_brush, new Pen(SystemColors.HighlightBrush, 1), new RectangleGeometry(rect));

                    base.OnRender(drawingContext);
                }
            }

            /// <summary>
            /// Runs on every left button-up, whether or not a band was started. The redraw is only
            /// queued here, so it happens after _flag is cleared and draws nothing.
            /// </summary>
            private void DisposeRubberBand()
            {
                _currentpoint = new Point(0, 0);
                _startpoint = new Point(0, 0);
                AdornedElement.ReleaseMouseCapture();
                InvalidateVisual();
                _flag = false;
            }
        }
    }
}
