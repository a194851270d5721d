using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// A calendar whose time window recurs daily, weekly, monthly or yearly from DurationStart on (until DurationEnd, if it has an end)
    /// </summary>
    public class ComplexCalendarElement : SimpleCalendarElement
    {
        public ComplexCalendarElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = Ins.Concat(new IInPoint[] { new InPoint(Id), new InPoint(Id), new InPoint(Id), new InPoint(Id), new InPoint(Id, Datatype.Date), new InPoint(Id, Datatype.Date) }).ToArray();
            RecurrencyType = new Parameter<CalendarRecurrenceType>(CalendarRecurrenceType.Daily);
            DurationType = new Parameter<CalendarDurationType>(CalendarDurationType.NoEnd);
            RecurrenceDailyType = new Parameter<CalendarRecurenceDailyType>(CalendarRecurenceDailyType.EveryXDays);
            Parameters = new IParameter[] { RecurrencyType, DurationType, RecurrenceDailyType };
        }

        /// <summary>
        /// Every Day days (daily), the week days of the flags in Day (weekly), or the day of the month (monthly, yearly)
        /// </summary>
        public IInPoint Day => Ins[4];

        /// <summary>
        /// Every Week weeks (weekly)
        /// </summary>
        public IInPoint Week => Ins[5];

        /// <summary>
        /// Every Month months (monthly), or the month (yearly)
        /// </summary>
        public IInPoint Month => Ins[6];

        /// <summary>
        /// Every Year years (yearly)
        /// </summary>
        public IInPoint Year => Ins[7];

        public IInPoint DurationStart => Ins[8];

        public IInPoint DurationEnd => Ins[9];

        public IParameter<CalendarRecurrenceType> RecurrencyType { get; private set; }

        public IParameter<CalendarDurationType> DurationType { get; private set; }

        public IParameter<CalendarRecurenceDailyType> RecurrenceDailyType { get; private set; }

        protected override IComputable CreateComputer()
        {
            return new ComplexCalendarComputer(this);
        }
    }
}
