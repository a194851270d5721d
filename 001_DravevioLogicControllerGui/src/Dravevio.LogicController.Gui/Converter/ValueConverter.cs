/*
 * Handles text conversion for values shown and edited in the GUI. FromString parses text into a
 * target type and ToString renders a value, and in both directions the not-applicable resource
 * text stands for null. Time and Date go through the converters above, colors through WPF color
 * parsing, and all other types through the converter TypeDescriptor registers for them.
 */
namespace Dravevio.LogicController.Gui.Converter
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Media;
    using Properties;
    using Dravevio.LogicController.ValueConverter;
    using Color = System.Windows.Media.Color;

    public static class ValueConverter
    {
        private static readonly TimeConverter _timeConverter = new TimeConverter();
        private static readonly DateConverter _dateConverter = new DateConverter();
        private static readonly System.Windows.Media.ColorConverter _colorConverter = new System.Windows.Media.ColorConverter();

        public static object FromString(string valueString, Type targetType)
        {
            if(string.IsNullOrEmpty(valueString) || valueString == Resources.NotApplicable) return null;

            if(targetType == typeof(Time)) return _timeConverter.ConvertFromString(valueString);
            if(targetType == typeof(Date)) return _dateConverter.ConvertFromString(valueString);
            if(targetType == typeof(Dravevio.LogicController.ValueConverter.Color))
            {
                // WPF color text, such as a color name or a hex form, is parsed, and its alpha
                // channel is dropped when the logic controller color is built.
                var color = (Color)System.Windows.Media.ColorConverter.ConvertFromString(valueString);
                return new Dravevio.LogicController.ValueConverter.Color(color.R, color.G, color.B);
            }
            if(targetType == typeof(bool))
            {
                // Booleans also accept 1 and 0; any other text falls through to the standard
                // boolean converter.
                if(valueString == "1") return true;
                if(valueString == "0") return false;
            }

            var converter = TypeDescriptor.GetConverter(targetType);
            return converter.ConvertFromString(valueString);
        }

        public static string ToString(object value)
        {
            if(value == null) return Resources.NotApplicable;
            if(value is Time) return _timeConverter.ConvertToString(value);
            if(value is Date) return _dateConverter.ConvertToString(value);
            if(value is DateTime) return ((DateTime)value).ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat);
            if(value is Dravevio.LogicController.ValueConverter.Color)
            {
                var color = (Dravevio.LogicController.ValueConverter.Color)value;
                return ColorConverter.ColorToString(Color.FromRgb(color.Red, color.Green, color.Blue));
            }
            // Doubles are formatted as float to get shorter text, so one third prints as
            // 0.3333333.
            if(value is double) value = Convert.ChangeType(value, typeof(float));
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToString(value);
        }
    }
}
