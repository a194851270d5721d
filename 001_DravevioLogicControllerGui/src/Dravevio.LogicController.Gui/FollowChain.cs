/*
 * Walks depth-first through a circuit from a start point. It crosses links to the opposite point
 * and, inside an element, moves to the related in-points and out-points supplied by the subclass's
 * four GetOtherSide methods. Each point reached is passed to a notifier, and a false answer stops
 * the whole walk. For every link crossed, the in-point's datatype is validated and any fault is
 * stored on both elements. The visited collector and the stop flag are instance state, so an
 * instance runs one walk at a time, and FollowThis resets both.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui
{
    public abstract class FollowChain
    {
        private readonly Circuitry.IObjectRepository _repository;
        /// <summary>
        /// Replaced by each FollowThis. The protected FollowFrom reuses the current collector, so
        /// it needs FollowThis or ResetVisited to have run first.
        /// </summary>
        private VisitedPointCollector _visited;
        /// <summary>
        /// Once set, every pending recursive call returns at entry, so no further points are
        /// notified.
        /// </summary>
        private bool _stopFollowing;

        protected abstract System.Collections.Generic.IEnumerable<IVisualOutPoint> GetOtherSideOutsFor(IVisualOutPoint point);

        protected abstract System.Collections.Generic.IEnumerable<IVisualInPoint> GetOtherSideInsFor(IVisualOutPoint point);

        protected abstract System.Collections.Generic.IEnumerable<IVisualOutPoint> GetOtherSideOutsFor(IVisualInPoint point);

        protected abstract System.Collections.Generic.IEnumerable<IVisualInPoint> GetOtherSideInsFor(IVisualInPoint point);

        protected Circuitry.IObjectRepository Repository
        {
            get { return _repository; }
        }

        protected FollowChain(Layout layout)
        {
            _repository = layout.Repository;
        }

        protected void ResetVisited()
        {
            _visited = new VisitedPointCollector();
        }

        protected FollowChain(IDatatypeQueryProvider datatypeProvider)
        {
            _repository = datatypeProvider.Repository;
        }

        public void FollowThis(IVisualConnectionPoint point, Func<IVisualConnectionPoint, bool> notifier)
        {
            ResetVisited();
            _stopFollowing = false;
            FollowFrom(point, notifier, _visited);
        }

        protected void FollowFrom(IVisualConnectionPoint point, Func<IVisualConnectionPoint, bool> notifier)
        {
            FollowFrom(point, notifier, _visited);
        }

        private void FollowFrom(IVisualConnectionPoint point, Func<IVisualConnectionPoint, bool> notifier, VisitedPointCollector visited)
        {
            if (_stopFollowing)
            {
                return;
            }

            // A null point, or one for which Visit returns true, ends this branch. Visit runs
            // before the notifier is called.
            if (point == null || visited.Visit(point)) return;
            // The notifier sees a point before any of its neighbours, so returning false prunes
            // everything beyond it.
            if (!notifier(point))
            {
                _stopFollowing = true;
                return;
            }

            // Points that are neither in-points nor out-points are notified but not expanded.
            var inPoint = point as IVisualInPoint;
            if (inPoint != null)
            {
                FollowIn(inPoint, notifier, visited);
            }
            else
            {
                var outPoint = point as IVisualOutPoint;
                if (outPoint != null)
                {
                    FollowOut(outPoint, notifier, visited);
                }
            }
        }

        private void ValidateBothSidesOfTheLink(IVisualLink link)
        {
            var datatypeFault = link.InPoint.ValidateDataType();
            // Only faults are written. A link that validates cleanly leaves any fault already set
            // on its elements untouched.
            if (datatypeFault.NoFault) return;

            link.InPoint.Element.DatapointTypeFault = datatypeFault;
            link.OutPoint.Element.DatapointTypeFault = datatypeFault;
        }

        private void FollowOut(IVisualOutPoint point, Func<IVisualConnectionPoint, bool> notifier, VisitedPointCollector visited)
        {
            // Every link on an out-point is validated and then followed to its in-point.
            point.LinkIds.Select(linkId => _repository.Lookup<IVisualLink>(linkId)).Foreach(link =>
                                                                                                {
                                                                                                    ValidateBothSidesOfTheLink(link);
                                                                                                    FollowFrom(link.InPoint, notifier, visited);
                                                                                                });

            // Only linked sibling points are followed, so unlinked points on the element are never
            // notified.
            GetOtherSideInsFor(point).Where(inPoint => inPoint.IsLinked).Foreach(inPoint => FollowFrom(inPoint, notifier, visited));

            // The start point is excluded explicitly, although Visit would skip it anyway.
            GetOtherSideOutsFor(point).Where(outPoint => outPoint != point && outPoint.IsLinked).Foreach(outPoint => FollowFrom(outPoint, notifier, visited));
        }

        private void FollowIn(IVisualInPoint point, Func<IVisualConnectionPoint, bool> notifier, VisitedPointCollector visited)
        {
            // An in-point has at most one link, reached through its single LinkId.
            if (point.IsLinked)
            {
                var link = _repository.Lookup<IVisualLink>(point.LinkId);
                ValidateBothSidesOfTheLink(link);
                FollowFrom(link.OutPoint, notifier, visited);
            }

            // The start point is excluded here in the same way as on the out side.
            GetOtherSideInsFor(point).Where(inPoint => inPoint != point && inPoint.IsLinked).Foreach(inPoint => FollowFrom(inPoint, notifier, visited));

            GetOtherSideOutsFor(point).Where(outPoint => outPoint.IsLinked).Foreach(outPoint => FollowFrom(outPoint, notifier, visited));
        }
    }
}
