/*
 * Decides whether a calendar element with a period and a recurrence is on. The weekday and time
 * checks of the base computer must hold, and the day must lie on or after the start date. It must
 * also lie on or before the end date unless the duration has no end, and fit the daily, weekly,
 * monthly or yearly recurrence counted from the start date.
 */
using System;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.ValueConverter;

namespace Dravevio.LogicController.Circuitry
{
    public class ComplexCalendarComputer : SimpleCalendarComputer
    {
        private readonly ComplexCalendarElement _element;

        public ComplexCalendarComputer(ComplexCalendarElement element)
            : base(element)
        {
            _element = element;
        }

        protected override bool IsOn(DateTime now)
        {
            var day = now.Date;
            var begin = PointValue.Get(_element.DurationStart).As<Date>().ToDateTime();

            return base.IsOn(now)
                   && day >= begin
                   && (_element.DurationType.Value == CalendarDurationType.NoEnd || day <= PointValue.Get(_element.DurationEnd).As<Date>().ToDateTime())
                   && IsRecurrence(day, begin);
        }

        private bool IsRecurrence(DateTime day, DateTime begin)
        {
            switch (_element.RecurrencyType.Value)
            {
                case CalendarRecurrenceType.Daily:
                    // Daily recurrence counts whole days from the start: with begin on the 1st and
                    // an interval of 3, the 1st, 4th and 7th match.
                    return _element.RecurrenceDailyType.Value == CalendarRecurenceDailyType.OnWeekdays
                        ? day.IsWeekDay()
                        : (day - begin).Days % Every(_element.Day) == 0;
                case CalendarRecurrenceType.Weekly:
                    // The day's flag must be among the days in Day, and weeks are counted between
                    // the Mondays of both weeks. With begin on a Monday and an interval of 2, the
                    // Wednesday nine days later is in week 1 and does not match.
                    return (Number(_element.Day) & day.DayOfWeek.ToCaldendarFlag()) != 0
                           && (StartOfWeek(day) - StartOfWeek(begin)).Days / 7 % Every(_element.Week) == 0;
                case CalendarRecurrenceType.Monthly:
                    // Months are counted across years: from March of one year to January of the
                    // next is 10 months.
                    return day.Day == Number(_element.Day)
                           && ((day.Year - begin.Year) * 12 + day.Month - begin.Month) % Every(_element.Month) == 0;
                default:
                    return day.Day == Number(_element.Day)
                           && day.Month == Number(_element.Month)
                           && (day.Year - begin.Year) % Every(_element.Year) == 0;
            }
        }

        private int Number(IInPoint point)
        {
            return PointValue.Get(point).As<int>();
        }

        /// <summary>
        /// The interval of a recurrence; not given means every time, as the editor has it
        /// </summary>
        private int Every(IInPoint point)
        {
            return Math.Max(1, Number(point));
        }

        private static DateTime StartOfWeek(DateTime day)
        {
            // Steps back to Monday: DayOfWeek counts Sunday as 0, so Sunday goes back 6 days and
            // Monday 0.
            return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        }
    }
}
