namespace Dravevio.LogicController.Gui.Converter
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Dravevio.LogicController.ValueConverter;

    public class DateConverter : TypeConverter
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
    }
}
