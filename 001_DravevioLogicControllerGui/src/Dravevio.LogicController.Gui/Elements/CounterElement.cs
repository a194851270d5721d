/*
 * Shows a runtime counter in the editor with three inputs (trigger, reset, threshold) and two
 * outputs (overflow, value). The threshold input and the value output accept only the types in
 * _allowedTypes. These two points are linked through one MappedPoints, which is built on first use
 * and serves both GetTypeRestrictingPointsFor and DataTypeUpdated. ValidateDatatype checks that
 * the threshold's current type can be assigned to the value output's type.
 */
using System;
using System.Collections.Generic;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(ImageResourceLocation = "ElementText.CounterElementImage", DefaultNameResourceLocation = "ElementText.CounterElementName")]
    public class CounterElement : RuntimeElement
    {
        /// <summary>
        /// Stays null until the MappedPoints property first reads it; after that the same mapping
        /// is reused.
        /// </summary>
        private MappedPoints _inOutMapping;

        /// <summary>
        /// The name is used only when no runtime is passed; a runtime that is passed in is wrapped
        /// as it is.
        /// </summary>
        public CounterElement(string name, Circuitry.CounterElement runtime = null)
            : base(runtime ?? new Circuitry.CounterElement(name))
        {
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Index 2 is the threshold input, limited to _allowedTypes; the trigger and reset
            // inputs get the base point.
            if (index == 2)
                return new Gui.Elements.TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, _allowedTypes);
            else
                return base.CreateInPoint(point, index);
        }
        
        protected override IVisualOutPoint CreateOutPoint(IOutPoint point, int index)
        {
            // Index 1 is the value output, limited to the same type list as the threshold so the
            // two can share a type.
            if (index == 1)
                return new Gui.Elements.TypeRestrictedVisualOutPoint(point, OutPointNameProvider(index), OutPointShortNameProvider(index), this, _allowedTypes) { Description = ElementText.CounterElementInPointThresholdDescription };
            else
                return base.CreateOutPoint(point, index);
        }

        /// <summary>
        /// Only indices 0 and 1 have names and any other index throws, so the outputs must stay in
        /// the order overflow, value.
        /// </summary>
        protected override string OutPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.CounterElementOutPointOverflowName;
                case 1:
                    return ElementText.CounterElementOutPointValueName;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Builds a new element from a name with its own new runtime counter rather than sharing
        /// this one's.
        /// </summary>
        protected override IVisualElement Create(Func<string> nameProvider) => new CounterElement(nameProvider());

        /// <summary>
        /// Input order is trigger, reset, threshold, matching the Up, Reset and Threshold accessors
        /// below; any index above 2 throws ArgumentException.
        /// </summary>
        protected override string InPointNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.CounterElementInPointTriggerName;
                case 1:
                    return ElementText.CounterElementInPointResetName;
                case 2:
                    return ElementText.CounterElementInPointThresholdName;
                default:
                    throw new ArgumentException();
            }
        }

        protected override string InPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.CounterElementInPointTriggerShortName;
                case 1:
                    return ElementText.CounterElementInPointResetShortName;
                case 2:
                    return ElementText.CounterElementInPointThresholdShortName;
                default:
                    throw new ArgumentException();
            }
        }

        protected override string OutPointShortNameProvider(int index)
        {
            switch (index)
            {
                case 0:
                    return ElementText.CounterElementOutPointOverflowShortName;
                case 1:
                    return ElementText.CounterElementOutPointValueShortName;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Hides the base factory. The datatype argument is ignored, and the name comes from
        /// Names.New over the layout's current elements.
        /// </summary>
        public static new IVisualElement Create(Layout layout, Datatype datatype)
        {
            var name = Names.New<CounterElement>(layout.Elements);

            return new CounterElement(name);
        }

        public IVisualInPoint Up => Ins[0];
        public IVisualInPoint Reset => Ins[1];
        public IVisualInPoint Threshold => Ins[2];
        public IVisualOutPoint ThresholdReached => Outs[0];
        public IVisualOutPoint CounterValue => Outs[1];

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return MappedPoints.Points(forThis);
        }

        private MappedPoints MappedPoints
        {
            get
            {
                if (_inOutMapping == null)
                {
                    // CounterValue is the mapped output and Threshold its only input, so type
                    // updates and restrictions handled here involve just these two points.
                    _inOutMapping = new Gui.Elements.MappedPoints(Runtime.Context.DatapointTypeManager, CounterValue, new[] { Threshold });
                }

                return _inOutMapping;
            }
        }

        public override void ValidateDatatype()
        {
            var thresholdType = Runtime.Context.DatapointTypeManager.GetCurrentFor (Threshold.Runtime);
            var counterType = Runtime.Context.DatapointTypeManager.GetCurrentFor (CounterValue.Runtime);

            // For example, a threshold type that is assignable to the value type gives Ok.
            // Otherwise the fault records SubTypesOfDifferentMainTypes with both types quoted,
            // threshold first.
            DatapointTypeFault = thresholdType.IsAssignableTo (counterType)
            ? Gui.DatapointTypeFault.Ok
            : new DatapointTypeFault (DatapointTypeFaultReasons.SubTypesOfDifferentMainTypes, thresholdType.Quote(), counterType.Quote());
        }

        /// <summary>
        /// Threshold and value are partners for type adaptation; any other point has no partner and
        /// gets null.
        /// </summary>
        public override IVisualOutPoint AdaptDataTypeFor(IVisualInPoint point)
        {
            if (point != Threshold)
                return null;
            return CounterValue;
        }

        public override IVisualInPoint AdaptDataTypeFor(IVisualOutPoint point)
        {
            if (point != CounterValue)
                return null;
            return Threshold;
        }

        /// <summary>
        /// The info argument is unused; the mapping derives the update from the point alone.
        /// </summary>
        public override void DataTypeUpdated(IVisualConnectionPoint point, DataTypeInfo info)
        {
            MappedPoints.UpdateFor(point);
        }
        

        /// <summary>
        /// Types shared by all instances for the threshold input and the value output; the last
        /// entry is the enum's default value.
        /// </summary>
        static readonly Datatype[] _allowedTypes = new[]
        {
            Datatype.FourByteSigned, Datatype.FourByteUnsigned, Datatype.FourByteFloat,
            Datatype.TwoByteUnsigned, Datatype.OneByteUnsigned, Datatype.TwoByteFloat,
            default(Datatype)
        };
    }
}
