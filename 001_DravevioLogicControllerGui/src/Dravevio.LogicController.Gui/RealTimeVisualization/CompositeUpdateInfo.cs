/*
 * Maps real-time values reported for elements inside a composite onto the composite's own
 * in-points and out-points. The constructor walks the composite's points by position. For each
 * point whose corresponding inner element is linked, it records a pair of composite index and
 * inner point index, keyed by the inner element's id. UpdateFor later looks up the reporting inner
 * element and copies its matching point values into the composite's data under the composite
 * indexes. CreateEmpty makes the container that UpdateFor fills.
 */
namespace Dravevio.LogicController.Gui.RealTimeVisualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.RealTimeVisualization;

    public class CompositeUpdateInfo
    {
        /// <summary>
        /// One inner element can be linked from several composite points, so each key holds lists
        /// of index pairs.
        /// </summary>
        private readonly Dictionary<Id, InnerInfo> _pointMappings = new Dictionary<Id, InnerInfo>();

        public CompositeUpdateInfo(IComposite composite)
        {
            Id = composite.Id;

            var ins = composite.Ins.Cast<CompositeInPoint>().ToList();
            for (int index = 0; index < ins.Count; ++index)
            {
                AddInfo(composite, ins[index], index);
            }

            var outs = composite.Outs.Cast<CompositeOutPoint>().ToList();
            for (int index = 0; index < outs.Count; ++index)
            {
                AddInfo(composite, outs[index], index);
            }
        }

        private void AddInfo(IComposite composite, CompositeInPoint inPoint, int index)
        {
            // For an in-point, the link leaving the corresponding element's Out leads into the
            // inner network; only the first link id is used when that output feeds several
            // in-points.
            if (inPoint.CorrespondingElement.Out.IsLinked)
            {
                IInPoint child = composite.Repository.Lookup<ILink>(inPoint.CorrespondingElement.Out.LinkIds.First()).InPoint;

                InnerInfo info;
                if (!_pointMappings.TryGetValue(child.ElementId, out info))
                {
                    info = new InnerInfo();
                    _pointMappings.Add(child.ElementId, info);
                }

                // Example: if composite in-point 0 reaches in-point 2 of inner element E, E's
                // entry gains the pair (0, 2).
                info.LinkedIns.Add(new Tuple<int, int>(index, composite.Repository.Lookup<IElement>(child.ElementId).Ins.IndexOf(child)));
            }
        }

        private void AddInfo(IComposite composite, CompositeOutPoint outPoint, int index)
        {
            if (outPoint.CorrespondingElement.In.IsLinked)
            {
                // For an out-point, the single link into the corresponding element's In names the
                // inner out-point that drives it.
                IOutPoint child = composite.Repository.Lookup<ILink>(outPoint.CorrespondingElement.In.LinkId).OutPoint;

                InnerInfo info;
                if (!_pointMappings.TryGetValue(child.ElementId, out info))
                {
                    info = new InnerInfo();
                    _pointMappings.Add(child.ElementId, info);
                }

                info.LinkedOuts.Add(new Tuple<int, int>(index, composite.Repository.Lookup<IElement>(child.ElementId).Outs.IndexOf(child)));
            }
        }

        public Id Id { get; private set; }

        public void UpdateFor(Id id, RealTimeElementData compositeData, RealTimeElementData sourceData)
        {
            InnerInfo info;
            // Elements without a recorded mapping add nothing to the composite data.
            if (!_pointMappings.TryGetValue(id, out info))
            {
                return;
            }

            foreach (var @in in info.LinkedIns)
            {
                // A pair (0, 2) picks the source in-point with index 2 and adds its value under
                // index 0; points missing from the source report are skipped.
                var data = sourceData.InPoints.FirstOrDefault(p => p.Index == @in.Item2);
                if (data == null)
                {
                    continue;
                }

                compositeData.InPoints.Add(new RealTimePointData
                {
                    Index = @in.Item1,
                    Value = data.Value
                });
            }

            foreach (var @out in info.LinkedOuts)
            {
                var data = sourceData.OutPoints.FirstOrDefault(p => p.Index == @out.Item2);
                if (data == null)
                {
                    continue;
                }

                compositeData.OutPoints.Add(new RealTimePointData
                {
                    Index = @out.Item1,
                    Value = data.Value
                });
            }
        }

        public RealTimeElementData CreateEmpty()
        {
            // The id is stored as a string, and empty lists are created so that UpdateFor can
            // append to them.
            return new RealTimeElementData() { Id = Id.ToString(), InPoints = new List<RealTimePointData>(), OutPoints = new List<RealTimePointData>() };
        }

        private class InnerInfo
        {
            public readonly List<Tuple<int, int>> LinkedIns = new List<Tuple<int, int>>();
            public readonly List<Tuple<int, int>> LinkedOuts = new List<Tuple<int, int>>();
        }
    }
}
