/*
 * Lets a field edit a time span as a whole number of milliseconds.
 */
namespace Dravevio.LogicController.Gui.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Shows a time span as its milliseconds.
    /// </summary>
    public class TimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Fractions are cut, so 1.7 ms shows as 1; a value that is not a TimeSpan gives null.
            return value is TimeSpan ? (uint?)((TimeSpan)value).TotalMilliseconds : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed uint converts back; any other value yields a null TimeSpan.
            return value is uint ? TimeSpan.FromMilliseconds((uint)value) : (TimeSpan?)null;
        }
    }
}
