/*
 * Builds a multi-select check combo box for an output marker's links, using the first
 * OutMarkerElementPropertyDescriptor among the grid's edited objects. The box starts with the
 * descriptor's LinkedTo entries selected and shows selections joined by ", ". It hands commits to
 * CommitChanges and takes its items from a binding to MatchedMarkers, so the list follows that
 * property.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dravevio.LogicController.Gui.Controls;
using Dravevio.LogicController.Gui.Extensions;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
  public class OutMarkerConnectionEditor : ViewModel.ViewModelBase, ITypeEditor
  {
    public FrameworkElement ResolveEditor(PropertyItem propertyItem)
    {
      var editor = (PropertyEditorProxy)propertyItem.Instance;
      var descriptor =
        (OutMarkerElementPropertyDescriptor)editor.Objects.First(t => t is OutMarkerElementPropertyDescriptor);
      var comboBox = new CheckComboBoxSelectable(descriptor.LinkedTo)
      {
        Delimiter = ", ", 
        OnCommit = descriptor.CommitChanges
      };
      comboBox.SelectedItems.AddRange(descriptor.LinkedTo);
      var binding = new Binding("MatchedMarkers") {Source = descriptor.GetMatchedMarkers()};
      BindingOperations.SetBinding(comboBox, ItemsControl.ItemsSourceProperty, binding);
      return comboBox;
    }
  }
}
