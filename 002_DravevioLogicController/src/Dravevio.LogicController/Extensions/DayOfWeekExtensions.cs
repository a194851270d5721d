/*
 * Converts System.DayOfWeek into the ValueConverter DayOfWeek and into a calendar bit mask, and
 * tests whether a day lies in an inclusive range of converted days. Both conversions throw
 * ArgumentOutOfRangeException for values outside the seven named days.
 */
using System;

namespace Dravevio.LogicController.Extensions
{
    using ValueConverter;

    public static class DayOfWeekExtensions
    {
        public static bool IsBetween(this System.DayOfWeek @this, DayOfWeek start, DayOfWeek end)
        {
            // A start later than end, in the converted enum's order, returns false instead of
            // wrapping around.
            if(start > end)
            {
                return false;
            }

            var value = @this.ToTimeDayOfWeek();
            return value >= start && value <= end;

        }

        /// <summary>
        /// Monday is bit 0 (value 1) and Sunday is bit 6 (value 64), so Wednesday and Friday
        /// together make 4 | 16 = 20.
        /// </summary>
        public static byte ToCaldendarFlag(this System.DayOfWeek @this)
        {
            switch (@this)
            {
                case System.DayOfWeek.Monday:
                    return 1;
                case System.DayOfWeek.Tuesday:
                    return 2;
                case System.DayOfWeek.Wednesday:
                    return 4;
                case System.DayOfWeek.Thursday:
                    return 8;
                case System.DayOfWeek.Friday:
                    return 16;
                case System.DayOfWeek.Saturday:
                    return 32;
                case System.DayOfWeek.Sunday:
                    return 64;
                default:
                    throw new ArgumentOutOfRangeException("this", @this, null);
            }
        }

        /// <summary>
        /// Maps by name rather than by number, because System.DayOfWeek starts with Sunday = 0 and
        /// this mapping does not rely on numeric values matching.
        /// </summary>
        public static DayOfWeek ToTimeDayOfWeek(this System.DayOfWeek @this)
        {
            switch (@this)
            {
                case System.DayOfWeek.Monday:
                    return DayOfWeek.Monday;
                case System.DayOfWeek.Tuesday:
                    return DayOfWeek.Tuesday;
                case System.DayOfWeek.Wednesday:
                    return DayOfWeek.Wednesday;
                case System.DayOfWeek.Thursday:
                    return DayOfWeek.Thursday;
                case System.DayOfWeek.Friday:
                    return DayOfWeek.Friday;
                case System.DayOfWeek.Saturday:
                    return DayOfWeek.Saturday;
                case System.DayOfWeek.Sunday:
                    return DayOfWeek.Sunday;
            }

            // Reached only for values outside the named days, such as (System.DayOfWeek)7.
            throw new ArgumentOutOfRangeException("this");
        }
    }
}
