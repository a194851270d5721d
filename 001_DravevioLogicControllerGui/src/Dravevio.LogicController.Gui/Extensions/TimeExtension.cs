/*
 * Formats times for display. AsLocalized pads each part to two digits, so hour 7, minute 5, second
 * 9 gives "07:05:09", with the day name in front unless Day is None. ToTimeSpanString clamps
 * negative milliseconds to zero, and 3723000 gives "01:02:03".
 */
using Dravevio.LogicController.ValueConverter;
using Humanizer;

namespace Dravevio.LogicController.Gui.Extensions
{
    public static class TimeExtension
    {
        public static string AsLocalized(this Time @this)
        {
            return @this.Day == DayOfWeek.None ? string.Format("{0:D2}:{1:D2}:{2:D2}", @this.Hour, @this.Minute, @this.Second) 
                                                : string.Format("{0}, {1:D2}:{2:D2}:{3:D2}", @this.Day.Name(), @this.Hour, @this.Minute, @this.Second);
        }

        public static string ToTimeSpanString(this int milliseconds)
        {
            return (milliseconds < 0 ? 0.Milliseconds() : milliseconds.Milliseconds()).ToString(@"hh\:mm\:ss");
        }
    }
}
