/*
 * Presents a runtime RS flip-flop as a visual element with set and reset inputs and a normal and
 * an inverted output. Names come from the point index alone. A datatype change on an input is
 * pushed to every output, preferring a subtyped input type. Validation considers only points that
 * are linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(Title = "MetaInfo.RsFlipFlopElementTitle", Author = "MetaInfo.RsFlipFlopElementAuthor", Description = "MetaInfo.RsFlipFlopElementDescription", LicenseAgreement = "MetaInfo.RsFlipFlopElementLicenseAgreement", Keywords = "MetaInfo.RsFlipFlopElementKeywords", Version = "1.0")]
    [ElementDescriptor(DefaultNameResourceLocation = "ElementText.RsFlipFlopElementName", ImageResourceLocation = "ElementText.RsFlipFlopElementImage")]
    public class RsFlipFlopElement : RuntimeElement
    {
        public RsFlipFlopElement(string name, Circuitry.RsFlipFlopElement runtime = null) : base(runtime ?? new Circuitry.RsFlipFlopElement(name))
        {
        }



        protected override string OutPointNameProvider(int index)
        {
            // Index 0 is the normal output; every other index is named as the inverted output.
            return index == 0 ? ElementText.RsFlipFlopElementOutPointName : ElementText.RsFlipFlopElementInvertedOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new RsFlipFlopElement(nameProvider());
        }

        protected override string InPointNameProvider(int index)
        {
            // Index 0 is set; any other index is named as reset.
            return index == 0 ? ElementText.RsFlipFlopElementSetInPointName : ElementText.RsFlipFlopElementResetInPointName;
        }

        protected override string InPointShortNameProvider(int index)
        {
            return index == 0 ? ElementText.RsFlipFlopElementSetInPointShortName : ElementText.RsFlipFlopElementResetInPointShortName;
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return index == 0 ? ElementText.RsFlipFlopElementOutPointShortName : ElementText.RsFlipFlopElementInvertedOutPointShortName;
        }

        public static IVisualElement Create(Layout layout, Datatype datatype)
        {
            // The datatype argument is ignored, and the runtime flip-flop is created from the name
            // alone.
            return new RsFlipFlopElement(Names.New<RsFlipFlopElement>(layout.Elements));
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            // Changes reported on out points are ignored; only an input change is propagated.
            if (point is IVisualInPoint)
            {
                // Prefers a subtyped input. For example, if set reports a plain type and reset a
                // subtyped one, reset's info goes to both outputs. If no input is subtyped, the
                // info that triggered this call is used.
                var typeinfo = Ins.Select(inPoint => Runtime.Context.DatapointTypeManager.GetCurrentFor(inPoint.Runtime)).FirstOrDefault(typeInfo => typeInfo.IsSubtyped);
                var updateInfo = typeinfo ?? info;
                Outs.Foreach(visualOutPoint => visualOutPoint.UpdateCurrentDataType(updateInfo));
            }
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        public override void ValidateDatatype()
        {
            // Unlinked points are left out, so an unconnected input or output never adds to the
            // fault; the result replaces any earlier DatapointTypeFault.
            DatapointTypeFault = Ins.Where(i => i.IsLinked).Concat<IVisualConnectionPoint>(Outs.Where(o => o.IsLinked)).ValidateDatatype(this);
        }
    }
}
