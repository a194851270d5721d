/*
 * Checkbox that shows and edits whether a connection point is visible. Its IsChecked is bound to
 * the PropertyItem's Value.IsVisible: one-way for read-only items, so clicks never write back, and
 * in the property's default mode otherwise. Layout, label text and tooltip are set once in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    public class ConnectionPointEditorVisibvilityCheckbox : CheckBox
    {
        public ConnectionPointEditorVisibvilityCheckbox(PropertyItem propertyItem, string tooltip, string content)
        {
            VerticalAlignment = VerticalAlignment.Center;
            Content = new TextBlock { Text = content };
            ToolTip = new ToolTip { Content = tooltip };
            Margin = new Thickness(5, 0, 5, 0);
            HorizontalAlignment = HorizontalAlignment.Center;

            Binding visBinding = new Binding("Value.IsVisible");
            visBinding.Source = propertyItem;
            visBinding.Mode = propertyItem.IsReadOnly ? BindingMode.OneWay : BindingMode.Default;
            BindingOperations.SetBinding(this, IsCheckedProperty, visBinding);
        }
    }
}
