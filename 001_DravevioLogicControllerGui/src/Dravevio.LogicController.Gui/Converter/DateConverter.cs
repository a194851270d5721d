/*
 * Converts between text, the Date type and DateTime: the TypeConverter half turns strings into
 * Date values and back, and the IValueConverter half lets a Date be bound to a date picker.
 */
namespace Dravevio.LogicController.Gui.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Data;
    using Dravevio.LogicController.ValueConverter;

    public class DateConverter : TypeConverter, IValueConverter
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
            DateTime parsedDateTime;
            // Parsing uses the current culture and keeps only year, month and day, so any time of
            // day in the text is dropped; text that fails to parse raises FormatException rather
            // than returning null.
            if(DateTime.TryParse((string)value, out parsedDateTime))
            {
                return new Date(parsedDateTime.Year, parsedDateTime.Month, parsedDateTime.Day);
            }
            throw new FormatException("this is not a valid date string");
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return ((Date)value).ToString();
        }

        // the date of a date picker
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any input that is not a Date, including null, yields a null nullable DateTime.
            return value is Date ? ((Date)value).ToDateTime() : (DateTime?)null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A DateTime from the picker becomes a Date, and anything else, such as a cleared
            // picker, becomes null.
            return value is DateTime ? Date.From((DateTime)value) : (object)null;
        }
    }
}
