/*
 * Presents a filter in the circuit editor with one in point and one out point, plus a BlockedValue
 * enum parameter bound to the runtime filter's BlockedValue. The two points are tied together
 * through a MappedPoints that is built on first use. A datatype change on either point is reported
 * to it, and it supplies the type-restricting points for each side. Datatype validation looks only
 * at linked points, and Clone carries the blocked value over to the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(
            Title = @"MetaInfo.FilterElementTitle",
            Author = @"MetaInfo.FilterElementAuthor",
            Description = @"MetaInfo.FilterElementDescription",
            LicenseAgreement = @"MetaInfo.FilterElementLicenseAgreement",
            Keywords = @"MetaInfo.FilterElementKeywords",
            Version = @"1.0"
        )]
    [ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = @"ElementText.FilterElementName", ImageResourceLocation = @"ElementText.FilterElementImage")]
    public class FilterElement : RuntimeElement
    {
        private MappedPoints _inOutMapping;

        // When no runtime filter is passed, a new one is built with the given name, so the
        // parameter below always has a runtime value to wrap.
        public FilterElement(string name, Circuitry.FilterElement runtime = null)
            : base(runtime ?? new Circuitry.FilterElement(name, null))
        {
            BlockedValue = new VisualCircuitryEnumParameter<FilterValue>(TypedRuntime<Circuitry.FilterElement>().BlockedValue, ElementText.FilterElementBlockedValueParameterName, true,
                                                            ElementText.FilterElementBlockedValueParameterDescrioption, this);
        }

        public VisualCircuitryEnumParameter<FilterValue> BlockedValue { get; private set; }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.FilterElementOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new FilterElement(nameProvider());
        }

        protected override string InPointNameProvider(int index)
        {
            return ElementText.FilterElementInPointName;
        }

        protected override string InPointShortNameProvider(int index)
        {
            return ElementText.FilterElementInPointShortName;
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.FilterElementOutPointShortName;
        }

        public static IVisualElement Create(Layout layout, Datatype _)
        {
            return new FilterElement(Names.New<FilterElement>(layout.Elements));
        }


        public IVisualInPoint In { get { return Ins[0]; } }

        public IVisualOutPoint Out { get { return Outs[0]; } }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            // Forwarding every change lets the mapping keep the in and out point types in step.
            MappedPoints.UpdateFor(point);
        }

        public override void ValidateDatatype()
        {
            // Only linked ins and outs are checked; an unlinked point never contributes to the
            // fault.
            DatapointTypeFault = Ins.Where(i => i.IsLinked).Concat<IVisualConnectionPoint>(Outs.Where(o => o.IsLinked)).ValidateDatatype(this);
        }



        // With one in and one out, the counterpart of any in point is Out and of any out point is
        // In.
        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            return Out;
        }

        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            return In;
        }

        // The clone gets the current BlockedValue; other state comes from the base copy.
        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var clone = (FilterElement) base.Clone(nameProvider);
            clone.BlockedValue.Value = BlockedValue.Value;
            return clone;
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            // Type restrictions come from the same mapping that DataTypeUpdated updates, so both
            // answers agree.
            return MappedPoints.Points(forThis);
        }

        // Created on first read and then kept, so every caller shares one mapping of Out to In
        // built from the runtime context's datapoint type manager.
        private MappedPoints MappedPoints
        {
            get { return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Out, new[] { In })); }
        }
    }
}
