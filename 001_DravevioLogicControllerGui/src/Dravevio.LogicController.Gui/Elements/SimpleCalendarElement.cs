/*
 * Presents a calendar element in the circuit editor whose only allowed type is DateTime and whose
 * in points all have editable visibility. The point at index 2 starts with a default of true, and
 * the others are plain in points. The constructor passes the base calendar's Start, End, WholeTime
 * and Active to Redirect with OnPropertyChanged, and no point restricts another's type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Gui.Elements
{
    [ElementDescriptor(new Datatype[] { }, DefaultNameResourceLocation = @"ElementText.SimpleCalendarElementName", ImageResourceLocation = @"ElementText.SimpleCalendarElementImage")]
    [MetaInformation(
        Title = @"MetaInfo.SimpleCalendarElementTitle",
        Author = @"MetaInfo.SimpleCalendarElementAuthor",
        Description = @"MetaInfo.SimpleCalendarElementDescription",
        LicenseAgreement = @"MetaInfo.SimpleCalendarElementLicenseAgreement",
        Keywords = @"MetaInfo.SimpleCalendarElementKeywords",
        Version = @"1.0")]
    public class SimpleCalendarElement : CalendarElement
    {
        // Static, so every instance returns the same array from AllowedTypes.
        private static readonly Datatype[] _allowedTypes = new[] { Datatype.DateTime };

        // A runtime calendar is created with the given name when none is passed.
        public SimpleCalendarElement(string name, Circuitry.SimpleCalendarElement runtime = null) : base(runtime?? new Circuitry.SimpleCalendarElement(name,null))
        {
            // Ties each of the four base members to OnPropertyChanged through Redirect, once per
            // member.
            Redirect(Start, OnPropertyChanged);
            Redirect(End, OnPropertyChanged);
            Redirect(WholeTime, OnPropertyChanged);
            Redirect(Active, OnPropertyChanged);
        }

        protected override IVisualInPoint CreateInPoint(IInPoint point, int index)
        {
            // Indices 0 and 1, and any index above 2, get a plain point; only index 2 differs.
            if (index < 2)
            {
                return new VisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this) { CanEditVisibility = true };
            }

            if (index == 2)
            {
                // The default true is built in the point's own datatype, so the stored value
                // matches the point's type.
                return new VisualInPointWithSpecificDefaulValue(point, InPointNameProvider(index), InPointShortNameProvider(index), this, Value.Create(true, point.DataType))
                {Description = ElementText.DelayElemenDelayPointDescription, CanEditVisibility = true};
            }
            return new VisualInPoint(point, InPointNameProvider(index), InPointShortNameProvider(index), this) { CanEditVisibility = true };

        }

        public override IEnumerable<IVisualConnectionPoint> GetTypeRestrictingPointsFor(IVisualConnectionPoint forThis)
        {
            return Enumerable.Empty<IVisualConnectionPoint>();
        }

        // The datatype argument is ignored; the name comes from Names.New over the layout's
        // existing elements.
        public static IVisualElement Create(Layout layout, Datatype _)
        {
            return new SimpleCalendarElement(Names.New<SimpleCalendarElement>(layout.Elements));
        }

        protected override Datatype[] AllowedTypes
        {
            get { return _allowedTypes; }
        }

        protected override IVisualElement Create(Func<string> nameProvider)
        {
            return new SimpleCalendarElement(nameProvider());
        }
    }
}
