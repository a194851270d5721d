/*
 * Shows a copy of a dragged element above a diagram panel. The content takes on the layout
 * transform of the panel's canvas so that it appears at the diagram's scale. It is measured and
 * arranged to fill the adorner and painted with a visual brush in OnRender. Update invalidates
 * measure, arrange and render so that the next layout pass redraws it.
 */
namespace Dravevio.LogicController.Gui.Adorners
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Dravevio.LogicController.Properties;

    public class DragDropAdorner : Adorner
    {
        private readonly FrameworkElement _content;

        public DragDropAdorner([NotNull]Controls.DiagramPanel panel, FrameworkElement content)
            : base(panel)
        {
            this._content = content;

            if (this._content != null)
            {
                // Copying the canvas transform makes the preview scale with the diagram; with null
                // content the adorner measures and arranges to an empty size and draws nothing.
                this._content.LayoutTransform = panel.Canvas.LayoutTransform;
            }
        }

        public void Update()
        {
            // Each call queues a separate pass: size, placement and the brush-painted image are
            // each refreshed independently.
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.InvalidateVisual();
        }

        protected override int VisualChildrenCount => 0;

        protected override Visual GetVisualChild(int index)
        {
            return this._content;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (this._content != null)
            {
                this._content.Measure(constraint);
                return this._content.DesiredSize;
            }

            return Size.Empty;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (this._content != null)
            {
                var renderBrush = new VisualBrush(this._content);
                // The rectangle starts at the content's left and top margin and uses its actual
                // size, so it shows the result of the last arrange.
                drawingContext.DrawRectangle(
                    renderBrush,
                    null,
                    new Rect(
                        new Point(this._content.Margin.Left, this._content.Margin.Top),
                        new Size(this._content.ActualWidth, this._content.ActualHeight)));
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this._content != null)
            {
                // The content is arranged from the origin across the whole size the adorner was
                // given.
                this._content.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
                return finalSize;
            }

            return Size.Empty;
        }

    }
}
