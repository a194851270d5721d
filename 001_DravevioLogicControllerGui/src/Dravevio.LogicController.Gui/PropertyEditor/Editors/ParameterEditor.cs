/*
 * Chooses the property-grid editor for a parameter value. For a multi-selection proxy whose Value
 * is null and whose type is neither TimeSpan nor an enum, it builds its own control bound to the
 * proxy's Value with exception validation: a CheckBox for bool, otherwise a TextBox. Every other
 * case goes to ValueTypeEditorFactory. The nested converter passes values to the control largely
 * unchanged and converts input back to the parameter type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using ControlColorConverter = Dravevio.LogicController.Gui.Converter.ColorConverter;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
  public class ParameterEditor : ITypeEditor
  {
    public FrameworkElement ResolveEditor(PropertyItem propertyItem)
    {
      MultiSelectionParameterValueProxy proxy = propertyItem.Value as MultiSelectionParameterValueProxy;
      if (proxy != null && 
        proxy.Value == null && 
        proxy.ValueType != typeof (TimeSpan) && 
        !typeof (Enum).IsAssignableFrom(proxy.ValueType))
      {
        var binding = new Binding("Value")
        {
          ValidatesOnExceptions = true,
          Source = proxy,
          Converter = proxy is MultiSelectionParameterColorProxy ?  null :(IValueConverter)typeof(ParameterValueBindingConverter<>).MakeGenericType(proxy.ValueType).GetConstructors().First().Invoke(null)
        };
        if (proxy.ValueType != typeof(bool))
        {
          var control = new TextBox();
          control.SetBinding(TextBox.TextProperty, binding);
          return control;
        }
        var checkBox = new CheckBox();
        checkBox.SetBinding(CheckBox.IsCheckedProperty, binding);
        return checkBox;
      }
      return ValueTypeEditorFactory.Lookup(propertyItem);
    }

    class ParameterValueBindingConverter<T> : IValueConverter
    {
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
        if (value is Color)
        {
          // Colors become text for the TextBox. All other values reach the control unchanged.
          return ControlColorConverter.ColorToString((Color)value);
        }
        return value;
      }

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
        try
        {
          if (value is Color)
          {
            return ControlColorConverter.ColorToUint((Color)value);
          }
          else if (typeof(T) == typeof(ValueConverter.Color) && value is string)
          {
            // This is the WPF media ColorConverter. An unparsable string throws, and the catch
            // below handles it.
            var color = ColorConverter.ConvertFromString((string)value);
            if (color != null)
            {
              return new ValueConverter.Color(ControlColorConverter.ColorToUint((Color)color));
            }
            else
            {
              // A null parse result maps to the minimum color value instead of UnsetValue.
              return ValueConverter.Color.MinValue;
            }
          }
          // Example with T as int: "42" gives 42, while "abc" throws FormatException, which is
          // caught below.
          return System.Convert.ChangeType(value, typeof(T));
        }
        catch (Exception)
        {
          
        }
        // Returning UnsetValue makes the binding skip the source update, so bad input leaves the
        // parameter unchanged.
        return DependencyProperty.UnsetValue;
      }
    }
  }
}
