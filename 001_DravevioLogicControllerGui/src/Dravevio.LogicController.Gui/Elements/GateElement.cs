/*
 * Wraps the circuitry gate element for the editor. It has a data input, a control input and one
 * output, plus a boolean parameter bound to the runtime's ControlTriggersCalculation setting.
 * Datatype handling links only the data input to the output through a lazily built MappedPoints.
 * ValidateDatatype requires the input's current type to be assignable to the output's. Cloning
 * copies the parameter value so the copy keeps the same setting.
 */
namespace Dravevio.LogicController.Gui.Elements
{
    using System;
    using System.Collections.Generic;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Gui.Attributes;
    using Dravevio.LogicController.Gui.Extensions;
    using Dravevio.LogicController.Gui.Properties;
    using Id = Dravevio.LogicController.Circuitry.Id;

    [MetaInformation(
        Title = "MetaInfo.GateElementTitle",
        Author = "MetaInfo.GateElementAuthor",
        Description = "MetaInfo.GateElementDescription",
        LicenseAgreement = "MetaInfo.GateElementLicenseAgreement",
        Keywords = "MetaInfo.GateElementKeywords",
        Version = "1.0")]
    [ElementDescriptor(Datatype.Any, DefaultNameResourceLocation = "ElementText.GateElementName", ImageResourceLocation = "ElementText.GateElementImage")]
    public class GateElement : RuntimeElement
    {
        private MappedPoints _inOutMapping;

        public GateElement(string name, Circuitry.GateElement runtime = null)
            : base(runtime ?? new Circuitry.GateElement(name, default(Id)))
        {
            // The parameter wraps the runtime element's own ControlTriggersCalculation, with false
            // and true as its range, so editing it goes through to the circuitry element.
            ControlTriggersCalculation = new VisualCircuityParameter<bool>(
                TypedRuntime<Circuitry.GateElement>().ControlTriggersCalculation,
                ElementText.GateElementControlTriggersCalculationParameterName,
                description: ElementText.GateElementControlTriggersCalculationParameterDescription,
                min: false,
                max: true);
        }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.GateElementOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new GateElement(nameProvider(), null);
        }

        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.GateElementInPointName;

                default:
                    // Every index other than 0 is named as the control input, so no index throws
                    // here.
                    return ElementText.GateElementControlPointName;
            }
        }

        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.GateElementInPointShortName;

                default:
                    return ElementText.GateElementControlPointShortName;
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.GateElementOutPointShortName;
        }

        public static IVisualElement Create(Gui.Layout layout, Datatype a)
        {
            return new GateElement(Names.New<GateElement>(layout.Elements));
        }

        public IVisualInPoint In { get { return Ins[0]; } }
        public IVisualInPoint Control { get { return Ins[1]; } }
        public IVisualOutPoint Out { get { return Outs[0]; } }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get
            {
                // Only Out and In are mapped; the control input takes no part in type propagation.
                return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Out, In));
            }
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }

        public override void ValidateDatatype()
        {
            // The control input is not checked; only the data input's type must be assignable to
            // the output's.
            var myDataType = Runtime.Context.DatapointTypeManager.GetCurrentFor(((IVisualConnectionPoint)In).Runtime);
            var nextDataType = Runtime.Context.DatapointTypeManager.GetCurrentFor(((IVisualConnectionPoint)Out).Runtime);

            DatapointTypeFault = myDataType.IsAssignableTo(nextDataType)
                ? Gui.DatapointTypeFault.Ok
                : new DatapointTypeFault(DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes, myDataType.Quote(), nextDataType.Quote());
        }

        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            // A type change on the control input returns null and so does not reach the output.
            return point == In ? Out : null;
        }

        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            return In;
        }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            var result = (GateElement)base.Clone(nameProvider);
            // Carries the trigger setting over to the copy after the base clone has been built.
            result.ControlTriggersCalculation.Value = ControlTriggersCalculation.Value;
            return result;
        }

        public IVisualParameter<bool> ControlTriggersCalculation { get; private set; }
    }
}
