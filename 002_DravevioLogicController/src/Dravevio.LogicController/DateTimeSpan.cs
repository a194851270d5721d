/*
 * Counts calendar months between two dates using the current culture's calendar, ignoring days;
 * returns 0 when now is earlier than before.
 */
using System;
using System.Globalization;

namespace Dravevio.LogicController
{
    public class DateTimeSpan
    {
        public static ulong GetTotalMonthBetween(DateTime now, DateTime before)
        {
            if (now >= before)
            {
                var calendar = DateTimeFormatInfo.CurrentInfo.Calendar;
                var numofmonth = 0ul;
                for (var i = before.Year; i < now.Year; i++)
                {
                    numofmonth += (ulong)calendar.GetMonthsInYear(i);
                }
                // Whole years are counted first, so a negative month difference is offset in
                // unchecked arithmetic: 2020-11 to 2021-02 gives 12 + (2 - 11) = 3.
                numofmonth += (ulong)(now.Month - before.Month);
                return numofmonth;
            }
            else
            {
                return 0;
            }
        }
    }
}
