/*
 * Parses and formats Time values as text of the form "time" or "day name, time". The day name is
 * localized text from the DayOfWeekNames resources, and the time is anything TimeSpan.Parse
 * accepts. ConvertFrom splits the text on commas and picks a format by the number of parts.
 * GetDayOfWeek and ConvertTo both go through MakeResourceName, so a day name written by ConvertTo
 * parses back to the same day under the same UI culture.
 */
namespace Dravevio.LogicController.Gui.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using Properties;
    using Dravevio.LogicController.ValueConverter;
    using DayOfWeek = Dravevio.LogicController.ValueConverter.DayOfWeek;

    public class TimeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if(value == null) return null;

            var valueString = (string)value;
            var strings = valueString.Split(',');
            switch(strings.Length)
            {
                case 0:
                    throw new FormatException();
                case 1:
                    // One part means no day: " 08:30 " trims to 08:30 and gives Time(None, 8, 30,
                    // 0). Only the hours, minutes and seconds of the span are kept, and any days
                    // are dropped.
                    var timeSpan = TimeSpan.Parse(strings[0].Trim());
                    return new Time(DayOfWeek.None, (byte)timeSpan.Hours, (byte)timeSpan.Minutes,
                                    (byte)timeSpan.Seconds);
                case 2:
                    var dayOfWeek = GetDayOfWeek(strings[0].Trim());
                    var time = TimeSpan.Parse(strings[1].Trim());
                    return new Time(dayOfWeek, (byte)time.Hours, (byte)time.Minutes, (byte)time.Seconds);
                default:
                    // Three or more parts, such as text with two commas, are rejected.
                    throw new FormatException("this is not a valid time string");
            }
        }

        private DayOfWeek GetDayOfWeek(string value)
        {
            if(string.IsNullOrEmpty(value)) return DayOfWeek.None;
            // An empty day part has already returned None above. The name-to-day table is rebuilt
            // from the current UI culture's resources on every call, the lookup is exact and
            // case-sensitive, and two days with the same localized name would make ToDictionary
            // throw.
            var daysOfWeek = System.Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().ToDictionary(MakeResourceName);
            if(daysOfWeek.ContainsKey(value)) return daysOfWeek[value];
            throw new FormatException("undefined day of week");
        }

        private string MakeResourceName(DayOfWeek day)
        {
            return DayOfWeekNames.ResourceManager.GetString(day.ToString());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var time = (Time) value;
            var timeSpan = new TimeSpan(0, time.Hour, time.Minute, time.Second);
            // Without a day only the span text is written, such as 08:30:00, which is the one-part
            // form that ConvertFrom accepts.
            if(time.Day == DayOfWeek.None) return timeSpan.ToString();
            return string.Format("{0}, {1}", MakeResourceName(time.Day), timeSpan);
        }
    }
}
