using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class PointsExtensions
    {
        /// <summary>
        /// The upper left corner of the points (0, 0 if there are none).
        /// </summary>
        public static Point Origin(this IEnumerable<Point> @this)
        {
            var points = @this.ToList();
            // X and Y minimums are taken separately, so the result need not be one of the points:
            // (3,1) and (1,5) give (1,1).
            return points.Any() ? new Point(points.Min(point => point.X), points.Min(point => point.Y)) : new Point();
        }

        /// <summary>
        /// The points moved so that their upper left corner is at <paramref name="origin"/>.
        /// </summary>
        public static IEnumerable<Point> MoveTo(this IEnumerable<Point> @this, Point origin)
        {
            var points = @this.ToList();
            // Example: target (10,10) with the points' origin (1,1) gives the offset (9,9). A new
            // list is returned and the source is left as is.
            var offset = origin - points.Origin();
            return points.Select(point => point + offset).ToList();
        }

        public static void InitWith(this ObservableCollection<Point> @this, IEnumerable<Point> points)
        {
            // Copied before Clear, so passing this collection itself, or a query over it, still
            // works.
            var items = points.ToList();
            @this.Clear();
            items.ForEach(@this.Add);
        }

        public static void Offset(this ObservableCollection<Point> @this, Vector offset)
        {
            for (var i = 0; i < @this.Count; i++)
            {
                // Points are structs, so each one is written back through the indexer, which
                // raises one Replace per point.
                @this[i] = @this[i] + offset;
            }
        }
    }
}
