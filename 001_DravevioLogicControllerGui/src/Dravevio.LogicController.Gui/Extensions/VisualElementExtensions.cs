using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class VisualElementExtensions
    {
        /// <summary>
        /// Does <paramref name="action"/> for the runtime element if it is an external one (KNX, web or constant).
        /// </summary>
        public static void DoForExternal(this IVisualElement @this, Action<IExternalElement> action)
        {
            // Elements that are not runtime elements, or whose runtime is not external, are
            // skipped.
            var element = @this as IVisualRuntimeElement;
            var external = element == null ? null : element.Runtime as IExternalElement;
            if (external != null)
            {
                action(external);
            }
        }

        /// <summary>
        /// The area the element covers on the worksheet, rotated about its center if it is a rotated drawing.
        /// </summary>
        public static Rect DrawingBounds(this IVisualElement @this)
        {
            var bounds = new Rect(@this.Position, new Size(@this.Width, @this.Height));
            var layoutElement = @this as IVisualLayoutElement;
            // The rotation is about the center, and TransformBounds returns the axis-aligned box.
            // A 100x20 rect at (0,0) turned 90° gives 20x100 at (40,-40).
            return layoutElement == null
                ? bounds
                : new RotateTransform(layoutElement.RotationAngle, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2).TransformBounds(bounds);
        }

        /// <summary>
        /// The area the route of the link covers on the worksheet.
        /// </summary>
        public static Rect Bounds(this IVisualLink @this)
        {
            // Route points are relative to the link's position.
            var offset = new Vector(@this.Position.X, @this.Position.Y);
            var points = @this.Route.Select(point => point + offset).ToList();
            // An empty route gives a zero-size rect at the link's position.
            return points.Any() ? new Rect(points.Origin(), new Point(points.Max(point => point.X), points.Max(point => point.Y))) : new Rect(@this.Position, new Size());
        }

        /// <summary>
        /// The upper left corner of the elements.
        /// </summary>
        public static Point Origin(this IEnumerable<IVisualElement> @this)
        {
            // No elements give (0, 0).
            return @this.Select(element => element.Position).Origin();
        }

        /// <summary>
        /// Moves the elements so that their upper left corner is at <paramref name="origin"/>.
        /// </summary>
        public static void MoveTo(this IEnumerable<IVisualElement> @this, Point origin)
        {
            var elements = @this.ToList();
            // The offset is fixed once from the current origin. The list is taken first so the
            // source is enumerated only once.
            var offset = origin - elements.Origin();
            elements.ForEach(element => element.Position = element.Position + offset);
        }

        /// <summary>
        /// The point of the element that takes its datatype from <paramref name="point"/>.
        /// </summary>
        public static IVisualConnectionPoint AdaptFor(this IVisualRuntimeElement @this, IVisualConnectionPoint point)
        {
            // A point that is neither an in nor an out throws InvalidCastException.
            return point is IVisualInPoint
                ? (IVisualConnectionPoint)@this.AdaptDataTypeFor((IVisualInPoint)point)
                : @this.AdaptDataTypeFor((IVisualOutPoint)point);
        }

        /// <summary>
        /// The items in the order of <paramref name="order"/>, those not in it last.
        /// </summary>
        public static IEnumerable<T> Order<T>(this IEnumerable<T> @this, IList<T> order)
        {
            // OrderBy is stable, so unlisted items keep their relative order. Example: order [b,
            // a] with input a, c, b gives b, a, c.
            return @this.OrderBy(item => order.Contains(item) ? order.IndexOf(item) : int.MaxValue);
        }
    }
}
