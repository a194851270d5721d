/*
 * Factory of WPF bindings whose source is a property-grid item and whose paths run through its
 * Value proxy, such as Value.Value or Value.Value.Time. The value bindings are one-way for
 * read-only items and otherwise use the target property's default mode. The visibility binding is
 * always one-way from Value.CanEditValue through BoolToVisibilityConverter, and isReverse is
 * passed on to invert it.
 */
using System.Windows.Data;
using Dravevio.LogicController.Gui.Converter;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
  public static class PropertyItemBinding
  {
    public static Binding GetValueBinding(PropertyItem forThis)
    {
      return new Binding("Value.Value")
      {
        Source = forThis,
        Mode = forThis.IsReadOnly ? BindingMode.OneWay : BindingMode.Default
      };
    }

    public static Binding GetDayOfWeekValueBinding(PropertyItem forThis)
    {
      return new Binding("Value.Value.DayOfWeek")
      {
        Source = forThis,
        Mode = forThis.IsReadOnly ? BindingMode.OneWay : BindingMode.Default
      };
    }

    public static Binding GetTimeValueBinding(PropertyItem forThis)
    {
      return new Binding("Value.Value.Time")
      {
        Source = forThis,
        Mode = forThis.IsReadOnly ? BindingMode.OneWay : BindingMode.Default
      };
    }

    public static Binding GetValueBindingWithConverter(PropertyItem forThis, IValueConverter converter)
    {
      return new Binding("Value.Value")
      {
        Source = forThis,
        Mode = forThis.IsReadOnly ? BindingMode.OneWay : BindingMode.Default,
        Converter = converter,
      };
    }

    public static Binding GetVisibilityBinding(PropertyItem forThis, bool isReverse = false)
    {
      return new Binding("Value.CanEditValue")
      {
        Source = forThis,
        Mode = BindingMode.OneWay,
        Converter = new BoolToVisibilityConverter { IsReverse = isReverse },
      };
    }
  }
}
