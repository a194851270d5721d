/*
 * Multiline text editor for a property-grid item: a TextBox that accepts Return keys, with Text
 * bound to the item's Value. Read-only items bind one-way, so typing never reaches the property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
  public class MultilineTextboxEditor : ITypeEditor
  {
    public FrameworkElement ResolveEditor(PropertyItem propertyItem)
    {
      TextBox result = new TextBox
        {
        AcceptsReturn = true
      };
      Binding binding = new Binding("Value");
      binding.Source = propertyItem;
      binding.Mode = propertyItem.IsReadOnly ? BindingMode.OneWay : BindingMode.Default;
      BindingOperations.SetBinding(result, TextBox.TextProperty, binding);
      return result;
    }
  }
}
