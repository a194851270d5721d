/*
 * Supplies the editor for an input marker's connection: a combo box listing an undefined entry
 * followed by the matched markers of the InMarkerElementPropertyDescriptor found among the grid's
 * edited objects. The Id of the selected item is bound, in the default mode, to the PropertyItem's
 * Value. A ControlEventGuard attaches a weak MatchedMarkers listener on load and removes it on
 * unload. On a context change it moves that listener from the old descriptor to the new one, and
 * each notification rebuilds the item list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Controls;
using Dravevio.LogicController.Gui.Elements;
using JetBrains.Annotations;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
  public class InMarkerConnectionEditor : ITypeEditor
  {
    public FrameworkElement ResolveEditor(PropertyItem propertyItem)
    {
      return new InMarkerConnectionEditorComboBox(propertyItem);
    }

    /// <summary>
    /// We need a combobox that reacts on changes in the matchedmarker list. Otherwise
    /// not all marker options would be presented in the combobox list.
    /// </summary>
    public class InMarkerConnectionEditorComboBox : ComboBox, IWeakEventListener, IDisposable
    {
      private InMarkerElementPropertyDescriptor _descriptor;
      private ControlEventGuard _events;

      public InMarkerConnectionEditorComboBox(PropertyItem propertyItem)
      {
        _descriptor = GetDescriptor(propertyItem);
        _descriptor.RegisterMeGarbageRemoval(this);
        ItemsSource = GetComboBoxItems();
        // Items are matched through their Id property, so SelectedValue holds an Id and not the
        // marker object.
        SelectedValuePath = "Id";
        var binding = new Binding("Value") {Source = propertyItem};
        BindingOperations.SetBinding(this, SelectedValueProperty, binding);
        _events = new ControlEventGuard(this)
          .WithLoaded(() => { PropertyChangedEventManager.AddListener(_descriptor.GetMatchedMarkers(), this, "MatchedMarkers");}, initialActive:true)
          .WithUnloaded(() => { PropertyChangedEventManager.RemoveListener(_descriptor.GetMatchedMarkers(), this, "MatchedMarkers" ); })
          .WithContextChanged((old, @new) =>
          {
            If.NotNull(old, () =>
            {
              var oldDescriptor = GetDescriptor(old as PropertyItem);
              PropertyChangedEventManager.RemoveListener(oldDescriptor.GetMatchedMarkers(), this, "MatchedMarkers");
            });

            If.NotNull(@new, () =>
            {
              // The field is replaced here, so later unload and Dispose calls act on the new
              // descriptor's marker list.
              _descriptor = GetDescriptor(@new as PropertyItem);
              PropertyChangedEventManager.AddListener(_descriptor.GetMatchedMarkers(), this, "MatchedMarkers");
            });
          },initialActive:true)
          .Run();
      }

      private InMarkerElementPropertyDescriptor GetDescriptor(PropertyItem propertyItem)
      {
        var editor = (PropertyEditorProxy)propertyItem.Instance;
        // First throws InvalidOperationException when no such descriptor is among the edited
        // objects.
        return (InMarkerElementPropertyDescriptor)editor.Objects.First(t => t is InMarkerElementPropertyDescriptor);
      }

      private CompositeCollection GetComboBoxItems()
      {
        var result = new CompositeCollection();
        // The placeholder entry carries an undefined Id and comes first, so a Value holding an
        // undefined Id still matches an item.
        result.Add(new Gui.Elements.OutMarkerElement("") { Id = Circuitry.Id.Undefined() });
        // CollectionContainer follows the marker collection's own change notifications. Replacing
        // MatchedMarkers itself needs the rebuild in ReceiveWeakEvent.
        var collectionContainer = new CollectionContainer { Collection = _descriptor.GetMatchedMarkers().MatchedMarkers };
        result.Add(collectionContainer);
        return result;
      }

      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
        if (managerType == typeof(PropertyChangedEventManager))
        {
          // Any property change from this manager rebuilds the whole list. The method returns true
          // even for other managers.
          ItemsSource = GetComboBoxItems();
        }
        return true;
      }

      public void Dispose()
      {
        PropertyChangedEventManager.RemoveListener(_descriptor.GetMatchedMarkers(), this,"MatchedMarkers");
      }
    }
  }
}
