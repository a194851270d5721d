/*
 * Builds a combobox for choosing a data point subtype. The edited instance must be a
 * PropertyEditorProxy holding a DataTypePropertyProxy. That proxy's available subtypes fill the
 * list, and its DataPointSubType property is bound two-way to the selection.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

    public class SubTypesEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem)
        {
            var propertyEditorProxy = (PropertyEditorProxy)propertyItem.Instance;

            // First throws when Objects holds no DataTypePropertyProxy, so this editor only works
            // for proxies that include one.
            var dataTypePropertyProxy = (DataTypePropertyProxy)propertyEditorProxy.Objects.First(t => t is DataTypePropertyProxy);

            var comboBox = new ComboBox();
            var binding = new Binding
                              {
                                  Source = dataTypePropertyProxy.GetAvailableSubTypes()
                              };
            BindingOperations.SetBinding(comboBox, ItemsControl.ItemsSourceProperty, binding);

            var selectedItemBinding = new Binding("DataPointSubType")
                                          {
                                              Source = dataTypePropertyProxy,
                                              Mode = BindingMode.TwoWay
                                          };

            BindingOperations.SetBinding(comboBox, Selector.SelectedItemProperty, selectedItemBinding);

            return comboBox;
        }
    }
}
