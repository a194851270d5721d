/*
 * Wraps the circuitry absolute-value element for the editor, giving its single input and single
 * output localized names. Both points accept only signed integer and float datatypes, or Any. A
 * lazily built MappedPoints object ties the output to the input, so a datatype change on one point
 * is passed on to the other. ValidateDatatype then checks that the input's current type can be
 * assigned to the output's.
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

    [ElementDescriptor(Datatype.Any, DefaultNameResourceLocation = "ElementText.ABSElementName", ImageResourceLocation = "ElementText.ABSElementImage")]
    [MetaInformation(
        Title = "MetaInfo.ABSElementTitle",
        Author = "MetaInfo.ABSElementAuthor",
        Description = "MetaInfo.ABSElementDescription",
        LicenseAgreement = "MetaInfo.ABSElementLicenseAgreement",
        Keywords = "MetaInfo.ABSElementKeywords",
        Version = "1.0")]
    public class AbsElement : RuntimeElement
    {
        private MappedPoints _inOutMapping;
        /// <summary>
        /// Unsigned types are left out of this list, and the same list restricts both the input and
        /// the output point.
        /// </summary>
        private static readonly Datatype[] _allowedTypes = new[] { Datatype.OneByteSigned, Datatype.TwoByteSigned, Datatype.FourByteSigned, Datatype.FourByteFloat, Datatype.TwoByteFloat, Datatype.Any };

        /// <summary>
        /// When no runtime element is passed in, a new circuitry element is built from the name and
        /// a default Id.
        /// </summary>
        public AbsElement(string name, Circuitry.AbsElement runtime = null)
            : base(runtime ?? new Circuitry.AbsElement(name, default(Id)))
        {
        }

        protected override string OutPointNameProvider(int index)
        {
            return ElementText.ABSElementOutPointName;
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            // Always builds a fresh runtime element, because null is passed as the runtime
            // argument.
            return new AbsElement(nameProvider(), null);
        }

        protected override string InPointNameProvider(int index)
        {
            return ElementText.ABSElementInPointName;
        }

        protected override string InPointShortNameProvider(int index)
        {
            return ElementText.ABSElementInPointShortName;
        }

        protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            return new TypeRestrictedVisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this, _allowedTypes);
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            return new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes);
        }

        protected override string OutPointShortNameProvider(int index)
        {
            return ElementText.ABSElementOutPointShortName;
        }

        public static IVisualElement Create(Gui.Layout layout, Datatype a)
        {
            // The name comes from Names.New over the layout's existing elements; the datatype
            // argument is not read.
            return new AbsElement(Names.New<AbsElement>(layout.Elements));
        }

        public IVisualInPoint In { get { return Ins[0]; } }
        public IVisualOutPoint Out { get { return Outs[0]; } }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get
            {
                // Built on the first access and then reused. It needs Runtime.Context to be
                // available by then, and it pairs Out with In.
                return _inOutMapping ?? (_inOutMapping = new MappedPoints(Runtime.Context.DatapointTypeManager, Out, In));
            }
        }

        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }

        public override void ValidateDatatype()
        {
            // Both types are read from the context's DatapointTypeManager through each point's
            // runtime. The fault is Ok only when the input type is assignable to the output type;
            // otherwise it carries both quoted type names.
            var myDataType = Runtime.Context.DatapointTypeManager.GetCurrentFor(((IVisualConnectionPoint)In).Runtime);
            var nextDataType = Runtime.Context.DatapointTypeManager.GetCurrentFor(((IVisualConnectionPoint)Out).Runtime);

            DatapointTypeFault = myDataType.IsAssignableTo(nextDataType)
                ? Gui.DatapointTypeFault.Ok
                : new DatapointTypeFault(DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes, myDataType.Quote(), nextDataType.Quote());
        }

        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            // There is only one input, so any input's type change is adapted on the output.
            return Out;
        }

        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            return In;
        }
    }
}
