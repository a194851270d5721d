/*
 * Visual wrapper for a runtime in-marker that can be paired with one OutMarkerElement, whose id is
 * stored on the runtime object. LinkToOutMarker sets the pair, adopts the partner's first in point
 * as this element's only input, and revalidates both markers. BindOutMarker restores the pairing
 * from the stored id. For data typing, Out and the partner's connection point act as one channel.
 * AdaptDataTypeFor maps between them, ValidateDatatype checks that they are assignable and gives
 * the partner the same fault, and DataTypeUpdated pushes concrete types to the out point or clears
 * the partner's type.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  using Dravevio.LogicController.Circuitry;
  using Dravevio.LogicController.Extensions;
  using Dravevio.LogicController.Gui.Attributes;
  using Dravevio.LogicController.Gui.Extensions;
  using Dravevio.LogicController.Gui.Properties;

  [ElementDescriptor(new[] { Datatype.Any }, ImageResourceLocation = "ElementText.InElement", DefaultNameResourceLocation = "ElementText.InMarkerElementName")]
  public class InMarkerElement : RuntimeElement, IVisualMarker
  {
    private OutMarkerElement _outMarkerElement;

    // When no runtime element is passed, a new runtime in-marker is created under the given name.
    public InMarkerElement(string name, Circuitry.InMarkerElement runtime = null)
      : base(runtime ?? new Circuitry.InMarkerElement(name))
    {
    }

    // Any in point maps to the single out point, so a type walk that reaches the marker's input
    // continues at Out.
    public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
    {
      return Out;
    }

    public override void ValidateDatatype()
    {
      if (OutMarkerElement != null)
      {
        // Both current types come from the runtime context's type manager. One is for this
        // marker's Out and the other is for the partner's connection point.
        var thisDatapointType = Runtime.Context.DatapointTypeManager.GetCurrentFor(Out.Runtime);
        var counterpartDatapointType = Runtime.Context.DatapointTypeManager.GetCurrentFor(OutMarkerElement.ConnectionPoint.Runtime);

        this.DatapointTypeFault = !thisDatapointType.IsAssignableTo(counterpartDatapointType) ?
          new DatapointTypeFault(DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes, thisDatapointType.Quote(), counterpartDatapointType.Quote()) :
          Gui.DatapointTypeFault.Ok;

        // The partner is given the same fault object, so a mismatch shows on both markers of the
        // pair.
        OutMarkerElement.DatapointTypeFault = DatapointTypeFault;
      }
      else
      {
        DatapointTypeFault = Gui.DatapointTypeFault.Ok;
      }
    }

    // The walk continues to the partner's connection point only when that point is linked.
    // Otherwise null is returned, which ends the walk in the datatype query provider.
    public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
    {
      return (OutMarkerElement == null || !OutMarkerElement.ConnectionPoint.IsLinked) ? (IVisualInPoint)null : (IVisualInPoint)OutMarkerElement.ConnectionPoint;
    }

    public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
    {
      // The argument is not used here; the null cast only selects the out point overload, so the
      // result is Out plus the linked partner point when one exists.
      IVisualConnectionPoint counterpart = AdaptDataTypeFor((IVisualOutPoint)null);
      return counterpart != null ? new IVisualConnectionPoint[] { Out, counterpart }
                                 : new IVisualOutPoint[] { Out };
    }

    public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
    {
      if (info.Type.AsDataType() != Datatype.Any)
      {
        var outPoint = this.AdaptFor(point);

        if (outPoint != null)
        {
          DataTypeInfo current = Runtime.Context.DatapointTypeManager.GetCurrentFor(outPoint.Runtime);
          // The out point is only updated while it is still Any, or to refine it. An example of
          // refining is a current type X without a subtype receiving type X with a subtype; a
          // concrete type is never replaced by a different one.
          if (outPoint.CurrentDataType == Datatype.Any || (current.Type == info.Type && current.Subtype == null && info.Subtype != null))
          {
            outPoint.UpdateCurrentDataType(info);
          }
        }
      }
      else
      {
        // An Any update on Out clears the partner's type only when the partner's point has no link
        // of its own. A change notification for CurrentDataType is then raised on that point.
        if (point == Out && OutMarkerElement != null && OutMarkerElement.ConnectionPoint != null && !OutMarkerElement.ConnectionPoint.IsLinked)
        {
          Runtime.Context.DatapointTypeManager.UpdateCurrentType(OutMarkerElement.ConnectionPoint.Runtime, info);
          OutMarkerElement.ConnectionPoint.Raise(() => OutMarkerElement.ConnectionPoint.CurrentDataType);
        }
      }
    }

    protected override IVisualElement Create(Func<string> nameProvider)
    {
      return new InMarkerElement(nameProvider.Invoke());
    }

    protected override string OutPointNameProvider(int index)
    {
      return ElementText.InMarkerElementOutPointName;
    }

    protected override string InPointNameProvider(int index)
    {
      return ElementText.InMarkerElementInPointName;
    }

    protected override string InPointShortNameProvider(int index)
    {
      return ElementText.InMarkerElementInPointShortName;
    }

    protected override string OutPointShortNameProvider(int index)
    {
      return ElementText.InMarkerElementOutPointShortName;
    }

    // The data type argument is not used; the name is generated from the layout's existing
    // elements.
    public static IVisualElement Create(Gui.Layout layout, Datatype a)
    {
      return new InMarkerElement(Names.New<InMarkerElement>(layout.Elements));
    }

    public IVisualConnectionPoint ConnectionPoint
    {
      get { return Out; }
    }

    // Reads the first out point, so the element must have at least one out point.
    private IVisualOutPoint Out
    {
      get { return Outs[0]; }
    }

    public void BindOutMarker(IObjectRepository repository)
    {
      // An undefined stored id clears the pairing; otherwise the partner is looked up by that id
      // in the repository.
      OutMarkerElement = Circuitry.Id.IsUndefined(this.TypedRuntime<Circuitry.InMarkerElement>().OutMarkerId) ? null : repository.Lookup<OutMarkerElement>(this.TypedRuntime<Circuitry.InMarkerElement>().OutMarkerId);
    }

    public void LinkToOutMarker(OutMarkerElement marker)
    {
      OutMarkerElement = marker;

      // Ins is cleared first so the element ends with no input, or exactly the partner's first in
      // point.
      Ins.Clear();
      if (marker != null)
      {
        Ins.Add(marker.Ins.First());
      }

      ValidateDatatype();

      // The partner is revalidated after this marker, and only when a partner is set.
      If.NotNull(OutMarkerElement, () => OutMarkerElement.ValidateDatatype());
    }

    public OutMarkerElement OutMarkerElement
    {
      get { return _outMarkerElement; }
      private set
      {
        // Besides storing the field, the setter writes the partner's id, or an undefined id, into
        // the runtime element so BindOutMarker can restore the pairing later.
        Set(OutMarkerElement, value, marker =>
          {
            this.TypedRuntime<Circuitry.InMarkerElement>().OutMarkerId = marker != null ? marker.Id : Id.Undefined();
            _outMarkerElement = marker;
          }, null, "OutMarkerElement");
      }
    }
  }
}
