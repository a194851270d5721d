/*
 * Compares a DateTime's time of day and weekday with the ValueConverter Time type, and converts a
 * DateTime into a Time.
 */
using System;

namespace Dravevio.LogicController.Extensions
{
    using Dravevio.LogicController.ValueConverter;

    public static class DateTimeExtensions
    {
        public static bool IsInTimeRange(this DateTime @this, Time start, Time end)
        {
            // Both bounds are inclusive. With start later than end, for example 22:00 to 06:00, no
            // time of day matches.
            return @this.TimeOfDay >= start.AsTimeSpan() && @this.TimeOfDay <= end.AsTimeSpan();
        }

        public static bool IsWeekDay(this DateTime @this)
        {
            return @this.DayOfWeek != System.DayOfWeek.Saturday && @this.DayOfWeek != System.DayOfWeek.Sunday;
        }

        public static Time ToTime(this DateTime @this, DayOfWeek? thisDay = null)
        {
            var time = @this.TimeOfDay;
            // Fractions of a second are dropped. A given thisDay replaces the date's own weekday.
            return new Time(thisDay ?? @this.DayOfWeek.ToTimeDayOfWeek(), (byte)time.Hours, (byte)time.Minutes, (byte)time.Seconds);
        }
    }
}
