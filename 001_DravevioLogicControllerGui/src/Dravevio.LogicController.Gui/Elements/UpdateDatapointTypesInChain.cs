/*
 * Recomputes current datatype info across the network of points connected to the given points.
 * UpdateFor runs two passes. Collect walks links and sibling points, records each strong provider
 * with its type, and drops the stored type of every other point. UpdateChain then pushes each
 * provider's info outward to the non-provider points it reaches. Collected points that no provider
 * reaches get their type recomputed one by one.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Gui.Elements
{
    public class UpdateDatapointTypesInChain
    {
        private readonly Circuitry.IObjectRepository _repository;
        private readonly IDatatypeQueryProvider _datatypeProvider;
        /// <summary>
        /// Maps each strong provider point to its datatype info. It is rebuilt on every UpdateFor
        /// call and read during the update pass.
        /// </summary>
        private Dictionary<IVisualConnectionPoint, DataTypeInfo> _dataTypeProvidersInChain;


        public UpdateDatapointTypesInChain(IDatatypeQueryProvider datatypeProvider)
        {
            _datatypeProvider = datatypeProvider;
            _repository = datatypeProvider.Repository;
        }

        public void UpdateFor(params IVisualConnectionPoint[] points)
        {
            _dataTypeProvidersInChain = new Dictionary<IVisualConnectionPoint, DataTypeInfo>(100);
            // Records every point reached by the collect pass and stops cycles from being walked
            // twice.
            var collected = new VisitedPointCollector();
            points.Foreach(point => Collect(point, collected));
            // One visited set is shared across all providers, so the first provider to reach a
            // point sets its type and later ones stop there. Providers are processed in the
            // dictionary's enumeration order.
            var visited = new VisitedPointCollector();
            _dataTypeProvidersInChain.Foreach(pair => UpdateChain(pair.Key, pair.Value, visited));
            // Covers points the update pass never reached, for example every point when the
            // network has no provider, or points reachable only through siblings that are not
            // subtyped.
            collected.AllVisited.Except(visited.AllVisited).Foreach(point => point.UpdateCurrentDataType(_datatypeProvider.GetFor(point)));
        }

        private void UpdateChain(IVisualConnectionPoint point, DataTypeInfo info, VisitedPointCollector visited)
        {
            // Visit returns true for a point already seen, which ends recursion; null covers link
            // ends that are missing.
            if (point == null || visited.Visit(point)) return;
            // Providers keep their own type; only non-provider points are overwritten with the
            // incoming info.
            if (!_dataTypeProvidersInChain.ContainsKey(point))
            {
                point.UpdateCurrentDataType(info);
            }
            if (point is IVisualInPoint)
                UpdateFromIn((IVisualInPoint) point, info, visited);
            else if (point is IVisualOutPoint)
                UpdateFromOut((IVisualOutPoint) point, info, visited);
        }

        private void UpdateFromOut(IVisualOutPoint point, DataTypeInfo info, VisitedPointCollector visited)
        {
            // The incoming info flows along every link of this output. Linked sibling inputs and
            // outputs that are currently subtyped then propagate their own current info, not the
            // incoming info.
            point.LinkIds.Foreach(linkId => UpdateChain(_repository.Lookup<IVisualLink>(linkId).InPoint, info, visited));
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Ins.Where(inPoint => inPoint.IsLinked && GetCurrentInfo(inPoint).IsSubtyped)
                .Foreach(inPoint => UpdateChain(inPoint, GetCurrentInfo(inPoint), visited));
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Outs.Where(outPoint => outPoint != point && outPoint.IsLinked && GetCurrentInfo(outPoint).IsSubtyped)
                .Foreach(outPoint => UpdateChain(outPoint, GetCurrentInfo(outPoint), visited));
        }

        private void UpdateFromIn(IVisualInPoint point, DataTypeInfo info, VisitedPointCollector visited)
        {
            // An input has at most one link, which leads back to its source output.
            if (point.IsLinked)
                UpdateChain(_repository.Lookup<IVisualLink>(point.LinkId).OutPoint, info, visited);
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Ins.Where(inPoint => inPoint != point && inPoint.IsLinked && GetCurrentInfo(inPoint).IsSubtyped)
                .Foreach(inPoint => UpdateChain(inPoint, GetCurrentInfo(inPoint), visited));
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Outs.Where(outPoint => outPoint.IsLinked && GetCurrentInfo(outPoint).IsSubtyped)
                .Foreach(outPoint => UpdateChain(outPoint, GetCurrentInfo(outPoint), visited));
        }

        private DataTypeInfo GetCurrentInfo(IVisualConnectionPoint point)
        {
            return _datatypeProvider.Manager.GetCurrentFor(point.Runtime);
        }

        private void Collect(IVisualConnectionPoint point, VisitedPointCollector visited)
        {
            if (point == null || visited.Visit(point)) return;
            if (IsStrongTypeProvider(point))
            {
                // Dictionary.Add would throw on a duplicate key, but the visited guard above means
                // each point is added at most once per call.
                _dataTypeProvidersInChain.Add(point, _datatypeProvider.GetFor(point));
            }
            else
            {
                // Non-provider points lose their stored current type in the manager before the
                // update pass assigns them a new one.
                _datatypeProvider.Manager.Remove(point.Runtime);
            }
            if (point is IVisualInPoint)
                CollectFromIn((IVisualInPoint)point, visited);
            else if (point is IVisualOutPoint)
                CollectFromOut((IVisualOutPoint)point, visited);
        }

        private void CollectFromOut(IVisualOutPoint point, VisitedPointCollector visited)
        {
            point.LinkIds.Foreach(linkId => Collect(_repository.Lookup<IVisualLink>(linkId).InPoint, visited));
            // Unlike the update pass, collection follows every linked sibling, whether or not it
            // is subtyped.
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Ins.Where(inPoint => inPoint.IsLinked)
                .Foreach(inPoint => Collect(inPoint, visited));
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Outs.Where(outPoint => outPoint != point && outPoint.IsLinked)
                .Foreach(outPoint => Collect(outPoint, visited));
        }

        private void CollectFromIn(IVisualInPoint point, VisitedPointCollector visited)
        {
            if (point.IsLinked)
                Collect(_repository.Lookup<IVisualLink>(point.LinkId).OutPoint, visited);
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Ins.Where(inPoint => inPoint != point && inPoint.IsLinked)
                .Foreach(inPoint => Collect(inPoint, visited));
            _repository.Lookup<IVisualRuntimeElement>(point.ElementId)
                .Outs.Where(outPoint => outPoint.IsLinked)
                .Foreach(outPoint => Collect(outPoint, visited));
        }

        private bool IsStrongTypeProvider(IVisualConnectionPoint point)
        {
            // A point counts as a strong provider if it is the ConnectionPoint of an external
            // element (not its other points), or any point of a GuiInElement or GuiOutElement.
            var element = _repository.Lookup<IVisualRuntimeElement>(point.ElementId);
            return (element is IVisualExternalElement &&
                    ((IVisualExternalElement)element).ConnectionPoint == point) ||
                    element is GuiInElement ||
                    element is GuiOutElement;
        }
    }
}
