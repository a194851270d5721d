using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Elements
{
    public partial class ComplexCalendarElement
    {
        /// <summary>
        /// The recurrence and duration are set in the element's own parameter configurator, not in the property grid.
        /// </summary>
        public ComplexCalendarElement(string name, Circuitry.ComplexCalendarElement runtime = null)
            : base(runtime ?? new Circuitry.ComplexCalendarElement(name))
        {
            var calendar = TypedRuntime<Circuitry.ComplexCalendarElement>();
            RecurrencyType = new VisualCircuitryEnumParameter<CalendarRecurrenceType>(calendar.RecurrencyType, "RecurrencyType", false, null, this);
            DurationType = new VisualCircuitryEnumParameter<CalendarDurationType>(calendar.DurationType, "DurationType", false, null, this);
            RecurrenceDailyType = new VisualCircuitryEnumParameter<CalendarRecurenceDailyType>(calendar.RecurrenceDailyType, "RecurrenceDailyType", false, null, this);
        }
    }
}
