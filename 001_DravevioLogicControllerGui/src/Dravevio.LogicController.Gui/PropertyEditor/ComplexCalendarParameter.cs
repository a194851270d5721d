/*
 * Backs the property-grid editor of a complex calendar element. It loads recurrence and duration
 * settings from the element into bindable properties, tracks whether the edited state differs from
 * the element, and builds an update command to write the edits back. ReadValues fills the
 * properties from the element's Day, Week, Month, Year, Begin and Until values, and it sets the
 * *AsSocket flags from whether each of those values is visible. AnythingChanged compares the
 * duration settings and only the fields of the current recurrence type, and CreateCommand hands
 * this object to ComplexCalendarUpdateCommand. Changing RecurrenceType resets some day and month
 * fields, and toggling a duration socket flag replaces the matching date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class ComplexCalendarParameter : SimpleCalendarParameter
    {
        /// <summary>
        /// Backing fields for the bindable properties below. Each property setter writes its field
        /// through Set.
        /// </summary>
        private uint _dailySelectedDay;
        private bool _dailyDaysAsSocket;
        private CalendarRecurenceDailyType _dailyRecurence;
        private uint _weeklyEveryWeeks;
        private bool _weeklyEveryWeekAsSocket;
        private bool _weeklyDayAsSocket;
        private CalendarDayOfWeek _weeklyDay;
        private uint _monthlyDay;
        private uint _monthlyMonth;
        private bool _monthlyDayAsSocked;
        private bool _monthlyMonthAsSocked;
        private uint _yearlyYear;
        private uint _yearlyDay;
        private uint _yearlyMonth;
        private bool _yearlyYearAsSocked;
        private bool _yearlyDayAndMonthAsSocked;
        private CalendarDurationType _durationType;
        private Date _begin;
        private Date _until;
        private bool _durationBeginAsSocket;
        private bool _durationUntilAsSocket;
        private CalendarRecurrenceType _recurrenceType;

        /// <summary>
        /// GetProperties in the copy constructor returns only public properties, so this property
        /// and CommandCreator stay null in a copied instance. CreateCommand then falls back to the
        /// base command.
        /// </summary>
        private Gui.Elements.ComplexCalendarElement Element { get; set; }
        private ICommandCreator CommandCreator { get; set; }

        /// <summary>
        /// Copies every public writable property from toCopy by reflection, inherited ones
        /// included. Each assignment goes through the normal setter, so setter side effects such as
        /// ResetSpecialValues and the date resets of the socket flags run as well.
        /// </summary>
        public ComplexCalendarParameter(ComplexCalendarParameter toCopy)
            : base(toCopy) 
        {
            var properties =
                typeof (ComplexCalendarParameter).GetProperties().Where(pi => pi.CanWrite).ToList();

            foreach (var propertyInfo in properties)
            {
                propertyInfo.SetValue(this, propertyInfo.GetValue(toCopy, null), null);
            }
        }

        public ComplexCalendarParameter(Gui.Elements.ComplexCalendarElement element, ICommandCreator commandCreator, DatapointTypeManager datapointTypeManager)
            : base(element, commandCreator, datapointTypeManager)
        {
            Element = element;
            CommandCreator = commandCreator;

             // View over the culture's month names whose current item is the month chosen for
             // yearly recurrence. Selecting the third name (index 2) sets YearlyMonth to 3.
             _month = new CollectionViewSource{Source = _allMonth}.View;
            _month.CurrentChanged += (sender, args) => { YearlyMonth = (uint)(_allMonth.IndexOf((string)_month.CurrentItem) + 1); };

            // Set before ReadValues, which later overwrites it from the element's Day value.
            WeeklyDay = CalendarDayOfWeek.None;

            ReadValues();
        }

        /// <summary>
        /// Loads the editor state from the element. One element value, Day, is read into the daily,
        /// weekly, monthly and yearly day fields alike. Each defaults to 1, except the weekday,
        /// which defaults to 0 cast to CalendarDayOfWeek.
        /// </summary>
        private void ReadValues()
        {
            // RecurrenceType is set first because its setter may run ResetSpecialValues. The reads
            // that follow then overwrite those resets with the element's values.
            RecurrenceType = Element.RecurrencyType.Value.OrDefault(CalendarRecurrenceType.Daily);
            DurationType = Element.DurationType.Value.OrDefault(CalendarDurationType.NoEnd);
            DailySelectedDay = (uint) Element.Day.Value.OrDefault(1U);
            DailyRecurence = Element.RecurrenceDailyType.Value.OrDefault(CalendarRecurenceDailyType.EveryXDays);
            WeeklyDay = (CalendarDayOfWeek) Element.Day.Value.OrDefault(0U);
            WeeklyEveryWeeks = (uint)Element.Week.Value.OrDefault(1U);
            MonthlyDay = (uint)Element.Day.Value.OrDefault(1U);
            MonthlyMonth = (uint)Element.Month.Value.OrDefault(1U);
            YearlyDay = (uint)Element.Day.Value.OrDefault(1U);
            YearlyYear = (uint)Element.Year.Value.OrDefault(1U);

            // Month 1..12 maps to view position 0..11. A missing or zero month gives -1, which is
            // clamped to position 0, so March (3) selects position 2 and a missing month selects
            // the first name.
            var month = ((int)(uint)Element.Month.Value.OrDefault(0U) - 1);
            _month.MoveCurrentToPosition(month >= 0 ? month : 0);
            // Assigned directly because moving to the position that is already current raises no
            // CurrentChanged, for example position 0 on first load.
            YearlyMonth = (uint)(_allMonth.IndexOf((string)_month.CurrentItem) + 1);

            // Only the socket flags of the current recurrence type are taken from the element's
            // visibility, and flags of the other types keep their previous values. An unknown type
            // throws.
            switch (RecurrenceType)
            {
                case CalendarRecurrenceType.Daily:
                    DailyDaysAsSocket = Element.Day.IsVisible;
                    break;
                case CalendarRecurrenceType.Weekly:
                    WeeklyDayAsSocket = Element.Day.IsVisible;
                    WeeklyEveryWeekAsSocket = Element.Week.IsVisible;
                    break;
                case CalendarRecurrenceType.Monthly:
                    MonthlyDayAsSocked = Element.Day.IsVisible;
                    MonthlyMonthAsSocked= Element.Month.IsVisible;
                    break;
                case CalendarRecurrenceType.Yearly:
                    // Day and month count as one socket only if Day and Month are both visible.
                    YearlyDayAndMonthAsSocked = Element.Day.IsVisible && Element.Month.IsVisible;
                    YearlyYearAsSocked = Element.Year.IsVisible;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The flag is set before the date because its setter replaces Begin with MinValue or
            // Now when the flag changes. Reading Begin afterwards restores the element's date.
            DurationBeginAsSocket = Element.Begin.IsVisible;
            Begin = (Date)Element.Begin.Value.OrDefault(Date.MinValue);

            DurationType = Element.DurationType.Value;
            // Same order as for Begin: the flag first, then the date from the element.
            DurationUntilAsSocket = Element.Until.IsVisible;
            Until = (Date)Element.Until.Value.OrDefault(Date.MinValue);
        }

        /// <summary>
        /// Reloads the base values and this class's values from the element, discarding edits. The
        /// empty property name tells WPF bindings that every property changed, and DisplayText is
        /// raised separately.
        /// </summary>
        public override void Reset()
        {
            base.ReadValues();
            ReadValues();
            OnPropertyChanged(string.Empty);
            OnPropertyChanged(() => DisplayText);
        }

        private bool CheckDailyChanges()
        {
            // True when the daily settings differ from the element: the socket flag against Day's
            // visibility, the day number only while it is not a socket, and the daily recurrence
            // kind.
            return !(DailyDaysAsSocket == Element.Day.IsVisible && (DailyDaysAsSocket || DailySelectedDay == (uint)Element.Day.Value.OrDefault(1U)) && DailyRecurence == Element.RecurrenceDailyType.Value);
        }

        private bool CheckWeeklyChanges()
        {
            // Compares the socket flags for the weekday and the week count, then the week count
            // when it is not a socket, and the weekday when the day is not a socket.
            return !(WeeklyDayAsSocket == Element.Day.IsVisible && WeeklyEveryWeekAsSocket == Element.Week.IsVisible && (WeeklyEveryWeekAsSocket || WeeklyEveryWeeks == (uint)Element.Week.Value.OrDefault(1U))) || (!WeeklyDayAsSocket && !WeeklyDay.Equals(Element.Day.Value));
        }

        private bool CheckMonthlyChanges()
        {
            // Compares the socket flags for day and month, then each value only while its own flag
            // is off.
            return !(MonthlyDayAsSocked == Element.Day.IsVisible && MonthlyMonthAsSocked == Element.Month.IsVisible && (MonthlyDayAsSocked || MonthlyDay == (uint)Element.Day.Value.OrDefault(1U))) || (!MonthlyMonthAsSocked && MonthlyMonth != (uint)Element.Month.Value.OrDefault(1U));
        }

        private bool CheckYearlyChanges()
        {
            // The day-and-month flag is compared with Day and Month both being visible. Year and
            // month are compared only when they are not sockets, while YearlyDay is compared with
            // Day regardless of its flag.
            return !(YearlyDayAndMonthAsSocked == (Element.Day.IsVisible && Element.Month.IsVisible) && YearlyYearAsSocked == Element.Year.IsVisible && (YearlyYearAsSocked || YearlyYear == (uint)Element.Year.Value.OrDefault(1U))) || (!YearlyDayAndMonthAsSocked && YearlyMonth != (uint)Element.Month.Value.OrDefault(1U)) || YearlyDay != (uint)Element.Day.Value.OrDefault(1U);
        }

        private bool CheckDurationChanges()
        {
            // Compares the duration type, both socket flags, and each date only while its flag is
            // off. Missing element dates default to DateTime.MinValue.
            return !(DurationType == Element.DurationType.Value && DurationBeginAsSocket == Element.Begin.IsVisible && DurationUntilAsSocket == Element.Until.IsVisible && (DurationBeginAsSocket || object.Equals(Begin, Element.Begin.Value.OrDefault(DateTime.MinValue)))) || (!DurationUntilAsSocket && !object.Equals(Until, Element.Until.Value.OrDefault(DateTime.MinValue)));
        }

        /// <summary>
        /// A changed recurrence type or duration returns true at once. Otherwise the base check is
        /// combined with the check for the current recurrence type only, so edits left in fields of
        /// other types do not count.
        /// </summary>
        protected override bool AnythingChanged()
        {
            var recurrenceTypeChanged = !(RecurrenceType == Element.RecurrencyType.Value);
            var durationChanged = CheckDurationChanges();

            if (recurrenceTypeChanged || durationChanged)
            {
                return true;
            }

            switch (RecurrenceType)
            {
                case CalendarRecurrenceType.Daily:
                    return base.AnythingChanged() || CheckDailyChanges();
                case CalendarRecurrenceType.Weekly:
                    return base.AnythingChanged() || CheckWeeklyChanges();
                case CalendarRecurrenceType.Monthly:
                    return base.AnythingChanged() || CheckMonthlyChanges();
                case CalendarRecurrenceType.Yearly:
                    return base.AnythingChanged() || CheckYearlyChanges();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// With an element, this returns a ComplexCalendarUpdateCommand built from the element and
        /// this editor, and its callback raises DisplayText so the shown text refreshes after the
        /// update. Without an element the base command is used.
        /// </summary>
        protected override IUndoableCommand CreateCommand()
        {
            if (Element != null)
            {
                return CommandCreator.Create<ComplexCalendarUpdateCommand, Gui.Elements.ComplexCalendarElement, ComplexCalendarParameter, ICommandCreator, DatapointTypeManager, Action>(
                    Element, this, CommandCreator, DatapointTypeManager, () =>
                        {
                            OnPropertyChanged(() => DisplayText);
                        });
            }

            return base.CreateCommand();
        }


        public CalendarRecurrenceType RecurrenceType { 
            get
            {
                return _recurrenceType;
            }
            set
            {
                // The old type is read here, before Set can overwrite the field, so the callback
                // receives the previous type.
                var old = RecurrenceType;

                Set(RecurrenceType, value, v => _recurrenceType = v, newType => ResetSpecialValues(newType, old));
            }
        }

        /// <summary>
        /// Adjusts fields when the recurrence type changes. Entering Weekly clears the weekday.
        /// Leaving Weekly sets the new type's day to 1. Going from Yearly to Monthly sets the month
        /// to 1.
        /// </summary>
        private void ResetSpecialValues(CalendarRecurrenceType newType, CalendarRecurrenceType old)
        {
            if (newType == CalendarRecurrenceType.Weekly)
            {
                WeeklyDay = CalendarDayOfWeek.None;
            }

            if (old == CalendarRecurrenceType.Weekly)
            {
                switch (newType)
                {
                    case CalendarRecurrenceType.Daily:
                        DailySelectedDay = 1;
                        break;
                    case CalendarRecurrenceType.Monthly:
                        MonthlyDay = 1;
                        break;
                    case CalendarRecurrenceType.Yearly:
                        YearlyDay = 1;
                        break;
                }
            }

            if (old == CalendarRecurrenceType.Yearly && newType == CalendarRecurrenceType.Monthly)
            {
                MonthlyMonth = 1;
            }
        }

        public uint DailySelectedDay
        {
            get { return _dailySelectedDay; }
            set { Set(DailySelectedDay, value, v => _dailySelectedDay = v); }
        }

        public bool DailyDaysAsSocket
        {
            get { return _dailyDaysAsSocket; }
            set { Set(DailyDaysAsSocket, value, v => _dailyDaysAsSocket= v); }
        }

        public CalendarRecurenceDailyType DailyRecurence
        {
            get { return _dailyRecurence; }
            set { Set(DailyRecurence, value, v => _dailyRecurence = v); }
        }

        public uint WeeklyEveryWeeks
        {
            get { return _weeklyEveryWeeks; }
            set { Set(WeeklyEveryWeeks, value, v => _weeklyEveryWeeks = v); }
        }

        public bool WeeklyEveryWeekAsSocket
        {
            get { return _weeklyEveryWeekAsSocket; }
            set { Set(WeeklyEveryWeekAsSocket, value, v => _weeklyEveryWeekAsSocket = v); }
        }

        public bool WeeklyDayAsSocket
        {
            get { return _weeklyDayAsSocket; }
            set { Set(WeeklyDayAsSocket, value, v => _weeklyDayAsSocket = v); }
        }

        public CalendarDayOfWeek WeeklyDay
        {
            get { return _weeklyDay; }
            set { Set(WeeklyDay, value, v => _weeklyDay = v); }
        }

        public uint MonthlyDay
        {
            get { return _monthlyDay; }
            set { Set(MonthlyDay, value, v => _monthlyDay = v); }
        }

        public uint MonthlyMonth
        {
            get { return _monthlyMonth; }
            set { Set(MonthlyMonth, value, v => _monthlyMonth = v); }
        }

        public bool MonthlyDayAsSocked
        {
            get { return _monthlyDayAsSocked; }
            set { Set(MonthlyDayAsSocked, value, v => _monthlyDayAsSocked = v); }
        }

        public bool MonthlyMonthAsSocked
        {
            get { return _monthlyMonthAsSocked; }
            set { Set(MonthlyMonthAsSocked, value, v => _monthlyMonthAsSocked = v); }
        }

        public uint YearlyYear
        {
            get { return _yearlyYear; }
            set { Set(YearlyYear, value, v => _yearlyYear = v); }
        }

        public uint YearlyDay
        {
            get { return _yearlyDay; }
            set { Set(YearlyDay, value, v => _yearlyDay = v); }
        }

        public uint YearlyMonth
        {
            get { return _yearlyMonth; }
            set { Set(YearlyMonth, value, v => _yearlyMonth = v); }
        }

        public bool YearlyYearAsSocked
        {
            get { return _yearlyYearAsSocked; }
            set { Set(YearlyYearAsSocked, value, v => _yearlyYearAsSocked = v); }
        }

        public bool YearlyDayAndMonthAsSocked
        {
            get { return _yearlyDayAndMonthAsSocked; }
            set { Set(YearlyDayAndMonthAsSocked, value, v => _yearlyDayAndMonthAsSocked = v); }
        }

        public CalendarDurationType DurationType
        {
            get { return _durationType; }
            set { Set(DurationType, value, v => _durationType = v); }
        }

        public Date Begin
        {
            get { return _begin; }
            set { Set(Begin, value, v => _begin = v); }
        }

        public Date Until
        {
            get { return _until; }
            set { Set(Until, value, v => _until = v); }
        }

        public bool DurationBeginAsSocket
        {
            get { return _durationBeginAsSocket; }
            set
            {
                // When the flag changes, turning the socket on clears Begin to Date.MinValue, and
                // turning it off starts Begin at Date.Now.
                Set(DurationBeginAsSocket, value, v => _durationBeginAsSocket = v, _ => Begin = value? Date.MinValue : Date.Now);
            }
        }

        public bool DurationUntilAsSocket
        {
            get { return _durationUntilAsSocket; }
            set
            {
                // Same rule as DurationBeginAsSocket, applied to Until.
                Set(DurationUntilAsSocket, value, v => _durationUntilAsSocket = v, _ => Until = value ? Date.MinValue : Date.Now);
            }
        }

        /// <summary>
        /// Built once, from the culture that is current when the type initializes. Except drops the
        /// empty thirteenth entry of MonthNames, so each name's index + 1 is its month number.
        /// </summary>
        private static readonly List<string> _allMonth = CultureInfo.CurrentCulture.DateTimeFormat.MonthNames.Except(new[]{ string.Empty }).ToList();

        private readonly ICollectionView _month;

        /// <summary>
        /// Exposed for binding the month picker. Moving its current item updates YearlyMonth.
        /// </summary>
        public ICollectionView AllMonths
        {
            get { return _month; }
        }
    }
}
