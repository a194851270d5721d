/*
 * Turns a link's route into two draggable handles on its middle segment and moves that segment
 * when a handle is dragged. DragableLineBuilder picks the segment that ends at the middle route
 * point and uses its angle to decide whether it may move horizontally or vertically. It creates a
 * DragableLinePoint for each end, and each one names the other end as the point that moves with
 * it. Move converts the model's route to snap points, shifts both indices along the allowed axis,
 * then asks the model to reroute.
 */
namespace Dravevio.LogicController.Gui.Adorners
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Dravevio.LogicController.Gui.Controls;

    using Vector = System.Windows.Vector;

    /// <summary>
    /// One end of the draggable segment: _index is its position in the snap points, or in the route
    /// while none exist, and _otherAffected is the opposite end, shifted by the same delta so the
    /// segment keeps its orientation.
    /// </summary>
    public class DragableLinePoint
    {
        private readonly Link _link;
        private readonly Directions _direction;

        private readonly int _index;
        private readonly int _otherAffected;

        /// <summary>
        /// Marks the end that ManualLinkingThumb shifts by an extra offset on the cross axis.
        /// </summary>
        private readonly bool _isOffsetRelevant;
        
        public bool IsOffsetRelevant => _isOffsetRelevant;

        #region Constructor

        public DragableLinePoint(Link link, Directions direction, int index, int otherAffected, bool isOffsetRelevant)
        {
            _link = link;
            _direction = direction;
            _index = index;
            _otherAffected = otherAffected;
            _isOffsetRelevant = isOffsetRelevant;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the context.
        /// </summary>
        public Elements.IVisualLink Model => (Elements.IVisualLink)_link.DataContext;

        /// <summary>
        /// Gets the link.
        /// </summary>
        public Link Link => _link;

        /// <summary>
        /// Gets the point.
        /// </summary>
        public Point Point
            => Model.SnapPoints.Any()
                   ? Model.SnapPoints.ToArray()[_index]
                   : Model.Route[_index];

        /// <summary>
        /// Gets the direction.
        /// </summary>
        public Directions Direction => _direction;

        #endregion

        #region Methods

        public bool Move(double deltaX, double deltaY)
        {
            var changed = false;

            // Snap points are created before anything moves, so the indices refer to the snap
            // point list from here on, matching what Point reads once any snap points exist.
            this.Model.ToSnapPoints();

            // A delta on an axis the handle may not move along is ignored, so a Horizontal handle
            // follows only X changes and a Vertical one only Y changes.
            if (System.Math.Abs(deltaX) > 0 && this._direction.HasFlag(Directions.Horizontal))
            {
                this.Model.MoveSnapPoints(deltaX, 0, new int[] { this._index, this._otherAffected });
                changed = true;
            }

            if (System.Math.Abs(deltaY) > 0 && this._direction.HasFlag(Directions.Vertical))
            {
                this.Model.MoveSnapPoints(0, deltaY, new int[] { this._index, this._otherAffected });
                changed = true;
            }

            // Rerouting happens only after a real move, and the result tells the thumb whether to
            // reposition itself.
            if (changed)
            {
                this.Model.ReRoute();
            }

            return changed;
        }

        #endregion

        #region Nested Type: Directions

        [System.Flags]
        public enum Directions
        {
            /// <summary>
            /// The horizontal.
            /// </summary>
            Horizontal = 1 << 0,

            /// <summary>
            /// The vertical.
            /// </summary>
            Vertical = 1 << 1,

            /// <summary>
            /// The any.
            /// </summary>
            Any = Horizontal | Vertical
        }

        #endregion
    }

    internal static class DragableLineBuilder
    {
        #region Methods

        public static IEnumerable<DragableLinePoint> Build(Link link)
        {
            var routePoints = link.RoutePoints.ToList();

            // With 6 route points index is 3 and previous 2, so the segment from point 2 to point
            // 3 is used; counts of 1, 2 or 3 hit the check below and yield no handles, so neither
            // end is ever the first or last route point.
            var index = routePoints.Count / 2;
            var previous = index - 1;

            if (previous == 0 || index== (routePoints.Count - 1))
            {
                return Enumerable.Empty<DragableLinePoint>();
            }

            var direction = routePoints[index] - routePoints[previous];
            // AngleBetween gives degrees in the range -180 to 180; a horizontal segment (0 or 180)
            // gives |90 - 90|... more precisely |abs - 90| = 90 > 89.9 and may move vertically,
            // while a vertical one (±90) gives 0 and may move horizontally; only segments within
            // 0.1 degrees of horizontal count as horizontal.
            var dragableDirection = System.Math.Abs(System.Math.Abs(Vector.AngleBetween(direction, new Vector(1,0))) - 90) > 89.9
                                        ? DragableLinePoint.Directions.Vertical
                                        : DragableLinePoint.Directions.Horizontal;
            var offsetIndex = MakeOffsetIndex(dragableDirection, routePoints, previous, index);
            
            // offsetIndex equals either previous or index, so exactly one of the two points has
            // IsOffsetRelevant set.
            return new[]
                       {
                           new DragableLinePoint(link, dragableDirection, previous, index, offsetIndex == previous),
                           new DragableLinePoint(link, dragableDirection, index, previous, offsetIndex == index),
                       };
        }

        /// <summary>
        /// For Vertical handles the end point is chosen; for Horizontal ones the end with the
        /// larger Y is chosen, and a tie goes to the start.
        /// </summary>
        private static int MakeOffsetIndex(DragableLinePoint.Directions direction, List<Point> routePoints, int startIndex, int endIndex)
        {
            if (direction == DragableLinePoint.Directions.Vertical)
            {
                return endIndex;
            }

            var start = routePoints[startIndex];
            if (start.Y < routePoints[endIndex].Y)
            {
                return endIndex;
            }

            return startIndex;
        }
        #endregion
    }
}
