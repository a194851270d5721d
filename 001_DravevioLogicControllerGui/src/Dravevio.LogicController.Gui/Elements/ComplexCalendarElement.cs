/*
 * Presents a calendar element in the circuit editor that adds six in points after the four the
 * base calendar provides. Indices 4 to 7 take whole-number inputs for day, week, month and year.
 * Indices 8 and 9 take the start and end of a duration as dates. CreateInPoint,
 * InPointNameProvider and InPointShortNameProvider all use that one index map, so a new point
 * needs a case in all three, and the Day to Until properties read the same slots from Ins. Clone
 * adds the three enum parameter values to the base copy, and the element reports no configurable
 * parameters and no type-restricting points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Gui.Elements
{
    [MetaInformation(
        Title = @"MetaInfo.ComplexCalendarElementTitle",
        Author = @"MetaInfo.ComplexCalendarElementAuthor",
        Description = @"MetaInfo.ComplexCalendarElementDescription",
        LicenseAgreement = @"MetaInfo.ComplexCalendarElementLicenseAgreement",
        Keywords = @"MetaInfo.ComplexCalendarElementKeywords",
        Version = @"1.0")]
    [ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = @"ElementText.ComplexCalendarElementName", ImageResourceLocation = @"ElementText.ComplexCalendarElementImage")]
    public partial class ComplexCalendarElement : CalendarElement
    {
        public VisualCircuitryEnumParameter<CalendarRecurrenceType> RecurrencyType { get; private set; }

        public VisualCircuitryEnumParameter<CalendarDurationType> DurationType { get; private set; }

        public VisualCircuitryEnumParameter<CalendarRecurenceDailyType> RecurrenceDailyType { get; private set; }

        public override IVisualElement Clone(Func<string> nameProvider)
        {
            // The cast relies on base.Clone returning an instance of this class; only the three
            // enum parameter values are then copied across.
            var clone = (ComplexCalendarElement)base.Clone(nameProvider);
            clone.DurationType.Value = DurationType.Value;
            clone.RecurrenceDailyType.Value = RecurrenceDailyType.Value;
            clone.RecurrencyType.Value = RecurrencyType.Value;
            return clone;
        }

        // A new one-element array is returned on each read, so a caller that changes it does not
        // affect any other instance.
        protected override Datatype[] AllowedTypes
        {
            get { return new[] { Datatype.DateTime }; }
        }

        // Factory with the signature shared by the element classes; the datatype argument is
        // ignored and the name comes from Names.New over the layout's existing elements.
        public static IVisualElement Create(Layout layout, Datatype _)
        {
            return new ComplexCalendarElement(Names.New<ComplexCalendarElement>(layout.Elements));
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new ComplexCalendarElement(nameProvider());
        }

        public override IEnumerable<IVisualParameter> ConfigurableParameters
        {
            // An empty sequence: no parameters are offered for editing on this element.
            get { return Enumerable.Empty<IVisualParameter>(); }
        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            // No point's type constrains another, so linking one in point never narrows the types
            // offered on the others.
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Indices 0 to 3 keep the base calendar's points; only the added ones are built here.
            if (index < 4)
            {
                return base.CreateInPoint(point, index);
            }

            switch (index)
            {
                case 4:
                case 5:
                case 6:
                case 7:
                    // Day, week, month and year accept only these integer types or Any, and their
                    // visibility can be edited.
                    var allowed = new[] {Datatype.OneByteSigned, Datatype.OneByteUnsigned, Datatype.FourByteSigned, Datatype.FourByteUnsigned, Datatype.TwoByteSigned, Datatype.Any};
                    return new TypeRestrictedVisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this, allowed){CanEditVisibility = true};
                case 8:
                case 9:
                    // Both duration points get their default from a delegate, so the current date
                    // is taken when the default is requested, not when the point is built.
                    var visualInPoint = new VisualInPointWithDynamicDefaulValue(point, InPointNameProvider(index), InPointShortNameProvider(index), this, () => Value.Create(Date.Now)) {CanEditVisibility = true};
                    // A point with no stored value is given the current date at once; a value
                    // already present is kept.
                    If.True(visualInPoint.Value == null, ()=> visualInPoint.Value = Date.Now);
                    return visualInPoint;
                default:
                    // Any index above 9 has no point defined and throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Names follow the same index map as CreateInPoint; for example index 6 yields the month
        // point name.
        protected override string InPointNameProvider(int index)
        {
            if (index < 4)
            {
                return base.InPointNameProvider(index);
            }
            switch(index)
            {
                case 4:
                    return ElementText.ComplexCalendarElementDayPointName;
                case 5:
                    return ElementText.ComplexCalendarElementWeekPointName;
                case 6:
                    return ElementText.ComplexCalendarElementMonthPointName;
                case 7:
                    return ElementText.ComplexCalendarElementYearPointName;
                case 8:
                    return ElementText.ComplexCalendarElementDurationStartPointName;
                case 9:
                    return ElementText.ComplexCalendarElementDurationEndPointName;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Short names follow the same map as the full names, so both must change together.
        protected override string InPointShortNameProvider(int index)
        {
            if (index < 4)
            {
                return base.InPointShortNameProvider(index);
            }
            switch (index)
            {
                case 4:
                    return ElementText.ComplexCalendarElementDayPointShortName;
                case 5:
                    return ElementText.ComplexCalendarElementWeekPointShortName;
                case 6:
                    return ElementText.ComplexCalendarElementMonthPointShortName;
                case 7:
                    return ElementText.ComplexCalendarElementYearPointShortName;
                case 8:
                    return ElementText.ComplexCalendarElementDurationStartPointShortName;
                case 9:
                    return ElementText.ComplexCalendarElementDurationEndPointShortName;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // These accessors assume Ins holds at least ten points in the order built by
        // CreateInPoint.
        public IVisualInPoint Day { get { return Ins[4]; } }

        public IVisualInPoint Week { get { return Ins[5]; } }

        public IVisualInPoint Month { get { return Ins[6]; } }

        public IVisualInPoint Year { get { return Ins[7]; } }

        public IVisualInPoint Begin { get { return Ins[8]; } }

        public IVisualInPoint Until { get { return Ins[9]; } }
    }
}
