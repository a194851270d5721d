// Stands in for the Extended WPF Toolkit's helpers of the property grid: the default editor of a property's type, bound to
// the item's Value (an up-down kept between its Minimum and Maximum for a number, a check box for a bool, a text box taking
// the type's text for anything else, a colour's too).
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

    public static class PropertyGridUtilities
    {
        // the editor of each type that has one of its own
        private static readonly IDictionary<Type, Func<PropertyItem, FrameworkElement>> s_editors = new Dictionary<Type, Func<PropertyItem, FrameworkElement>>
            {
                { typeof(bool), item => Bind(new CheckBox { VerticalAlignment = VerticalAlignment.Center, IsEnabled = !item.IsReadOnly }, ToggleButton.IsCheckedProperty, item, null) },
                { typeof(byte), item => BindUpDown(new ByteUpDown(), item) },
                { typeof(sbyte), item => BindUpDown(new SByteUpDown(), item) },
                { typeof(short), item => BindUpDown(new ShortUpDown(), item) },
                { typeof(ushort), item => BindUpDown(new UShortUpDown(), item) },
                { typeof(int), item => BindUpDown(new IntegerUpDown(), item) },
                { typeof(uint), item => BindUpDown(new UIntegerUpDown(), item) },
                { typeof(double), item => BindUpDown(new DoubleUpDown(), item) }
            };

        /// <summary>
        /// The default editor of a property of the given type.
        /// </summary>
        /// <param name="propertyType">The type of the property's value.</param>
        /// <param name="typeConverter">Converts the value to and from its text; the type's own converter when null.</param>
        public static ITypeEditor CreateDefaultEditor(Type propertyType, TypeConverter typeConverter)
        {
            return new DefaultEditor(propertyType, typeConverter ?? TypeDescriptor.GetConverter(propertyType));
        }

        private static FrameworkElement BindUpDown<T>(UpDownBase<T> upDown, PropertyItem item)
            where T : struct, IComparable<T>
        {
            upDown.IsReadOnly = item.IsReadOnly;
            return Bind(upDown, UpDownBase<T>.ValueProperty, item, null);
        }

        private static FrameworkElement Bind(FrameworkElement editor, DependencyProperty property, PropertyItem item, IValueConverter converter)
        {
            BindingOperations.SetBinding(editor, property, new Binding("Value") { Source = item, Mode = item.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay, Converter = converter });
            return editor;
        }

        private class DefaultEditor : ITypeEditor
        {
            private readonly Type _type;

            private readonly TypeConverter _converter;

            public DefaultEditor(Type type, TypeConverter converter)
            {
                _type = type;
                _converter = converter;
            }

            public FrameworkElement ResolveEditor(PropertyItem propertyItem)
            {
                Func<PropertyItem, FrameworkElement> editor;
                if (s_editors.TryGetValue(_type, out editor))
                {
                    return editor(propertyItem);
                }

                // a colour is edited as its text too ("#AARRGGBB" or its name), through the colour's converter
                return Bind(new TextBox { IsReadOnly = propertyItem.IsReadOnly }, TextBox.TextProperty, propertyItem, new TextConverter(_type, _converter));
            }
        }

        /// <summary>
        /// Shows a value as its text and takes a typed text back as a value of the type.
        /// </summary>
        private class TextConverter : IValueConverter
        {
            private readonly Type _type;

            private readonly TypeConverter _converter;

            public TextConverter(Type type, TypeConverter converter)
            {
                _type = type;
                _converter = converter;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _type.IsInstanceOfType(value) ? _converter.ConvertToString(null, culture, value) : System.Convert.ToString(value, culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (!_converter.CanConvertFrom(typeof(string)))
                {
                    // a type without a text form gets the text itself, to take or refuse
                    return value;
                }

                try
                {
                    return _converter.ConvertFromString(null, culture, (string)value);
                }
                catch (Exception)
                {
                    // the converters wrap a text they cannot read in a plain Exception: the value stays as it is
                    return DependencyProperty.UnsetValue;
                }
            }
        }
    }
}
