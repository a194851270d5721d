/*
 * Shows an image that follows the mouse over an element during drag and drop. The constructor
 * wraps the image source in an Image, sized to the source and given the requested opacity, inside
 * a single ContentPresenter child. On each layout the adorner layer calls GetDesiredTransform,
 * which converts Mouse.Position from screen coordinates into the adorned element's coordinates. It
 * then appends a translation that either offsets the image from the cursor or centres it on it.
 * Update asks the element's adorner layer to refresh, which recomputes that transform.
 */
namespace Dravevio.LogicController.Gui.Adorners
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Dravevio.LogicController.Properties;
    using Dravevio.LogicController.Gui.Behaviors;

    public class ImageDragAdorner : Adorner
    {
        #region Fields

        /// <summary>
        /// Both cursor offsets are 12 units.
        /// </summary>
        private const int CursorOffsetVertical = 12;
        private const int CursorOffsetHorizontal = 12;

        private readonly ImageLocation _imageLocation;

        private readonly ContentPresenter _contentPresenter;
        #endregion

        #region Public Methods and Operators

        public ImageSource IconImageSource { get; private set; }

        public ImageDragAdorner([NotNull]UIElement adornedElement, ImageSource imageSource, ImageLocation imageLocation, double opacity = 0.8)
            : base(adornedElement)
        {
            this._imageLocation = imageLocation;
            this.IconImageSource = imageSource;
            // Width and Height come from the image source, so the adorner measures to the source's
            // size.
            this._contentPresenter = new ContentPresenter { Content = new Image { Source = IconImageSource, Width = IconImageSource.Width, Height = IconImageSource.Height, Opacity = opacity } };
            // With hit testing off, the floating image does not take mouse or drop events from the
            // elements beneath it.
            this.IsHitTestVisible = false;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this._contentPresenter.Measure(constraint);
            return this._contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this._contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this._contentPresenter;
        }

        protected override int VisualChildrenCount => 1;

        #endregion

        #region Methods

        private Transform GetTransformation(Point relativePosition)
        {
            switch (this._imageLocation)
            {
                case ImageLocation.Offset:
                    {
                        // Offset mode puts the image's top-left corner 12 units right of and below
                        // the cursor; a cursor at (100, 50) places it at (112, 62).
                        return new TranslateTransform(relativePosition.X + CursorOffsetVertical, relativePosition.Y + CursorOffsetHorizontal);
                    }
                case ImageLocation.Centered:
                    {
                        // Centered mode subtracts half the measured image size; a 32x32 image with
                        // the cursor at (100, 50) lands at (84, 34).
                        var desiredSize = ((Image)this._contentPresenter.Content).DesiredSize;
                        return new TranslateTransform(relativePosition.X - (desiredSize.Width / 2), relativePosition.Y - (desiredSize.Height / 2));
                    }
                default:
                    // Any other ImageLocation value throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var screenPosition = Mouse.Position;
            var relativePosition = this.AdornedElement.PointFromScreen(screenPosition);

            var result = new GeneralTransformGroup();
            // The base transform goes first in the group and the cursor translation is added after
            // it.
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(GetTransformation(relativePosition));

            return result;
        }
        public void Update()
        {
            // When the element has no adorner layer above it, nothing is refreshed.
            var adornerLayer = AdornerLayer.GetAdornerLayer(this.AdornedElement);
            if (adornerLayer != null)
            {
                adornerLayer.Update(this.AdornedElement);
            }
        }

        #endregion
    }
}
