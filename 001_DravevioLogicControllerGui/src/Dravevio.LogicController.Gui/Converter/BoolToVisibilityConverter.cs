namespace Dravevio.LogicController.Gui.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Shows a control when the value is true (when it is not, if <see cref="IsReverse"/>).
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public bool IsReverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true counts as true. Null, false and non-bool values collapse the
            // control, or show it when IsReverse is set.
            return Equals(value, true) != IsReverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden converts back like Collapsed.
            return Equals(value, Visibility.Visible) != IsReverse;
        }
    }
}
