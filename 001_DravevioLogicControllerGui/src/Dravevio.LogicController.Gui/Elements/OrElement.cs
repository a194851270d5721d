/*
 * Visual OR gate whose inputs are named with 1-based numbers. The type of its single output
 * follows the inputs: the first input with a subtype decides it, and otherwise the type just
 * reported on an input is used. It declares no type-restricting points, and validation covers only
 * points that are linked.
 */
namespace Dravevio.LogicController.Gui.Elements
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Dravevio.LogicController.Circuitry;
  using Dravevio.LogicController.Extensions;
  using Dravevio.LogicController.Gui.Attributes;
  using Dravevio.LogicController.Gui.Extensions;
  using Dravevio.LogicController.Gui.Properties;

  [ElementDescriptor(new Datatype[] { }, ImageResourceLocation = "ElementText.OrElement", DefaultNameResourceLocation = "ElementText.OrElementName")]
  public class OrElement : LogicElement
  {
    public OrElement(string name, Circuitry.OrElement runtime = null)
      : base(runtime ?? new Circuitry.OrElement(name))
    {
    }

    protected override string OutPointNameProvider(int index)
    {
      return ElementText.OrElementOutPointNameName;
    }

    protected override IVisualElement Create(Func<string> nameProvider)
    {
      return new OrElement(nameProvider.Invoke());
    }

    protected override string InPointNameProvider(int index)
    {
      // The index is zero-based, so the first input is shown with the number 1.
      return string.Format(ElementText.OrElementInPointNameName, index + 1);
    }

    protected override string InPointShortNameProvider(int index)
    {
      return string.Format(ElementText.OrElementInPointShortNameName, index + 1);
    }

    protected override string OutPointShortNameProvider(int index)
    {
      return ElementText.OrElementOutPointShortNameName;
    }

    public static IVisualElement Create(Gui.Layout layout, Datatype a)
    {
      return new OrElement(Names.New<OrElement>(layout.Elements));
    }

    public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
    {
      // Only input changes are passed on; a type update on the output point is ignored.
      if (point is IVisualInPoint)
      {
        // Inputs are scanned in Ins order. For example, if input 1 has no subtype and input 2 has
        // one, the output takes input 2's type even when the update came from input 1.
        var maybeSubtyped = Ins.Select(inPoint => Runtime.Context.DatapointTypeManager.GetCurrentFor(inPoint.Runtime)).FirstOrDefault(typeInfo => typeInfo.IsSubtyped);
        var outPoint = Outs.First();

        if (maybeSubtyped != null)
        {
          outPoint.UpdateCurrentDataType(maybeSubtyped);
        }
        else
        {
          outPoint.UpdateCurrentDataType(info);
        }
      }
    }

    public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
    {
      // Or-element is not restricted because all in- and out-points should have the same datatype anyway
      return Enumerable.Empty<IVisualConnectionPoint>();
    }

    public override void ValidateDatatype()
    {
      // Only linked in points and linked out points are passed to the shared datatype check, and
      // its result becomes this element's fault.
      DatapointTypeFault = Ins.Where(i=>i.IsLinked).Concat<IVisualConnectionPoint>(Outs.Where(o=>o.IsLinked)).ValidateDatatype(this);
    }
  }
}
