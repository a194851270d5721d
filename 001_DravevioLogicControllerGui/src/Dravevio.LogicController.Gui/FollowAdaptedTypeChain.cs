/*
 * Walks chains across the points that restrict each other's type within an element. Each override
 * looks up the owning element by the point's ElementId and asks it for the type-restricting points
 * of the given point, then splits the result into in-points and out-points by type. Filtering to
 * linked points and skipping the start point are left to FollowChain.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui
{
    public class FollowAdaptedTypeChain : FollowChain
    {
        public FollowAdaptedTypeChain(IDatatypeQueryProvider datatypeProvider)
            : base(datatypeProvider)
        {
        }

        protected override IEnumerable<IVisualOutPoint> GetOtherSideOutsFor(IVisualOutPoint point)
        {
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).GetTypeRestrictingPointsFor(point).OfType<IVisualOutPoint>();
        }

        protected override IEnumerable<IVisualInPoint> GetOtherSideInsFor(IVisualOutPoint point)
        {
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).GetTypeRestrictingPointsFor(point).OfType<IVisualInPoint>();
        }

        protected override IEnumerable<IVisualOutPoint> GetOtherSideOutsFor(IVisualInPoint point)
        {
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).GetTypeRestrictingPointsFor(point).OfType<IVisualOutPoint>();
        }

        protected override IEnumerable<IVisualInPoint> GetOtherSideInsFor(IVisualInPoint point)
        {
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).GetTypeRestrictingPointsFor(point).OfType<IVisualInPoint>();
        }
    }
}
