namespace Dravevio.LogicController.Gui.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Selects the name of an enum value in a <see cref="ComboBox"/> that lists the localised names of <see cref="TargetType"/>
    /// in declaration order, and gives back the value of the selected name.
    /// </summary>
    public class EnumLocalizationConverter : IValueConverter
    {
        public Type TargetType { get; set; }

        public ComboBox ComboBox { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Items must be in the order of Enum.GetValues, which lists values by their underlying
            // number. For example, the third value selects Items[2].
            var index = value == null ? -1 : Array.IndexOf(Enum.GetValues(TargetType), value);
            return index >= 0 && index < ComboBox.Items.Count ? ComboBox.Items[index] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var index = ComboBox.Items.IndexOf(value);
            // An unknown item returns Binding.DoNothing, so the source keeps its value.
            return index >= 0 ? Enum.GetValues(TargetType).GetValue(index) : Binding.DoNothing;
        }
    }
}
