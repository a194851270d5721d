/*
 * Acts as the sending side of a marker pair and can be linked to any number of in-marker elements.
 * Linking adds the marker to InMarkerElements and its id to the runtime InMarkersIds. It also adds
 * the marker's first out point to this element's Outs, and then revalidates both sides.
 * BindInMarkers restores links from the stored ids without adding the ids again. Type adaptation
 * prefers a linked in-marker point that has a subtype, then one with a concrete datatype.
 * DataTypeUpdated pushes concrete types from In to every linked marker's outs and resets markers'
 * types when In falls back to Any.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(new[] { Datatype.Any }, DefaultNameResourceLocation = "ElementText.OutMarkerElementName", ImageResourceLocation = "ElementText.OutElement")]
    public class OutMarkerElement : RuntimeElement, IVisualMarker
    {
        // When no runtime element is given, a new circuitry OutMarkerElement with the same name is
        // created.
        public OutMarkerElement(string name, Circuitry.OutMarkerElement runtime = null) : base(runtime ?? new Circuitry.OutMarkerElement(name, null))
        {
            // The collection is exposed as IEnumerable, so the link methods cast it back to
            // ObservableCollection to modify it.
            InMarkerElements = new ObservableCollection<InMarkerElement>();
        }

        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            return GetTypedInMarkerConnectionPoint();
        }

        // Only linked marker points count. For example, given markers typed Any, a subtyped type,
        // and a plain concrete type, the subtyped one wins. Without it, the concrete one wins.
        // Without either, the default pair's null key is returned. ToDictionary throws if two
        // linked markers share a connection point.
        private IVisualOutPoint GetTypedInMarkerConnectionPoint()
        {
            var inMarkersInfos = InMarkerElements.Where(m => m.ConnectionPoint.IsLinked).ToDictionary(m => m.ConnectionPoint, m => Runtime.Context.DatapointTypeManager.GetCurrentFor(m.ConnectionPoint.Runtime));
            var subtyped = inMarkersInfos.FirstOrDefault(pair => pair.Value.IsSubtyped);
            if (subtyped.Key != null)
            {
                return (IVisualOutPoint)subtyped.Key;
            }
            var datatyped = inMarkersInfos.FirstOrDefault(pair => pair.Value.Type.AsDataType() != Datatype.Any);
            return (IVisualOutPoint)datatyped.Key;
        }

        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            // In the other direction the answer is always this element's single in point.
            return In;
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            // Casting null selects the in-point overload, so this yields In plus the typed
            // in-marker point when one exists.
            IVisualConnectionPoint inPoint = AdaptDataTypeFor((IVisualInPoint)null);
            return inPoint == null ? new[] { In } : new[] { In, inPoint };
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            // A concrete type arriving on In is copied to every out point of every linked marker.
            if (info.Type.AsDataType() != Datatype.Any)
            {
                if (point is IVisualInPoint && InMarkerElements.Any())
                {
                    InMarkerElements.SelectMany(m => m.Outs).Foreach(cp =>
                    {
                        cp.UpdateCurrentDataType(info);
                    });
                }
                if (point is IVisualOutPoint)
                {
                    // For an out point, In is updated only when the stored info for that point has
                    // the same type and no subtype.
                    var inInfo = Runtime.Context.DatapointTypeManager.GetCurrentFor(point.Runtime);
                    if (inInfo.Type == info.Type && inInfo.Subtype == null)
                    {
                        In.UpdateCurrentDataType(info);
                    }
                }
            }
            else if (point == In)
            {
                // When In reverts to Any, markers are reset only if none of their connection
                // points is linked, so linked markers keep their own types.
                if (InMarkerElements.All(m => !m.ConnectionPoint.IsLinked))
                {
                    InMarkerElements.Foreach(m =>
                    {
                        Runtime.Context.DatapointTypeManager.UpdateCurrentType(m.ConnectionPoint.Runtime, info);
                        // Raising CurrentDataType lets the marker's views refresh after the type
                        // manager changed underneath them.
                        m.ConnectionPoint.Raise(() => m.ConnectionPoint.CurrentDataType);
                    });
                }
            }
        }

        protected override IVisualElement Create(System.Func<string> nameProvider)
        {
            return new OutMarkerElement(nameProvider());
        }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.OutMarkerElementOutPointName;
        }

        protected override string InPointNameProvider(int index)
        {
            return ElementText.OutMarkerElementInPointName;
        }

        protected override string InPointShortNameProvider(int index)
        {
            return ElementText.OutMarkerElementInPointShortName;
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.OutMarkerElementOutPointShortName;
        }

        public static IVisualElement Create(Layout layout, Datatype a)
        {
            return new OutMarkerElement(Names.New<OutMarkerElement>(layout.Elements));
        }

        public override void ValidateDatatype()
        {
            // Without a typed marker point there is nothing to compare, so the fault is Ok and
            // markers are not revalidated.
            var outPoint = GetTypedInMarkerConnectionPoint();
            if (outPoint != null)
            {
                var outInfo = Runtime.Context.DatapointTypeManager.GetCurrentFor(outPoint.Runtime);
                var inInfo = Runtime.Context.DatapointTypeManager.GetCurrentFor(In.Runtime);
                // The typed out point's info must be assignable to In's info. Otherwise the fault
                // quotes both infos.
                DatapointTypeFault = outInfo.IsAssignableTo(inInfo) ? Gui.DatapointTypeFault.Ok : new DatapointTypeFault(DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes, outInfo.Quote(), inInfo.Quote());
                InMarkerElements.Foreach(m => m.ValidateDatatype());
            }
            else
            {
                DatapointTypeFault = Gui.DatapointTypeFault.Ok;
            }
        }

        public IVisualConnectionPoint ConnectionPoint { get { return In; } }

        private IVisualInPoint In { get { return Ins[0]; } }

        public void BindInMarkers(IObjectRepository repository)
        {
            // existing is deferred, so each Contains check sees markers linked earlier in this
            // loop and a repeated id is linked only once.
            var existing = InMarkerElements.Select(element => element.Id);
            TypedRuntime<Circuitry.OutMarkerElement>().InMarkersIds.Where(id => !existing.Contains(id)).Foreach(id =>
            {
                LinkToInMarker(repository.Lookup<InMarkerElement>(id), false);
            });
        }

        public void LinkToInMarker(InMarkerElement marker)
        {
            LinkToInMarker(marker, true);
        }

        // Validation runs last on both sides, so GetTypedInMarkerConnectionPoint already sees the
        // new marker.
        private void LinkToInMarker(InMarkerElement marker, bool addToIds)
        {
            ((ObservableCollection<InMarkerElement>)InMarkerElements).Add(marker);
            if (addToIds)
            {
                // Only the public overload records the id, because BindInMarkers starts from ids
                // that are already stored.
                TypedRuntime<Circuitry.OutMarkerElement>().InMarkersIds.Add(marker.Id);
            }
            Outs.Add(marker.Outs.First());
            ValidateDatatype();
            marker.ValidateDatatype();
        }

        public void UnlinkFromInMarker(InMarkerElement marker)
        {
            ((ObservableCollection<InMarkerElement>)InMarkerElements).Remove(marker);
            TypedRuntime<Circuitry.OutMarkerElement>().InMarkersIds.Remove(marker.Id);
            // Removes the same first out point that linking added, keeping Outs in step with
            // InMarkerElements.
            Outs.Remove(marker.Outs.First());
            ValidateDatatype();
            marker.ValidateDatatype();
        }

        public IEnumerable<InMarkerElement> InMarkerElements { get; private set; }
    }
}
