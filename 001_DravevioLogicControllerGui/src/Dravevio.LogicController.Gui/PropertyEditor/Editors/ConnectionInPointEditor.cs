/*
 * Builds the property-grid editor for a connection input point: a two-column grid with a value
 * editor on the left and a visibility checkbox on the right. The editor is produced only when the
 * value proxy allows editing visibility; otherwise no editor is returned. The value editor is a
 * Decorator that holds whichever control ValueTypeEditorFactory supplies for the proxy's current
 * data type. It listens weakly for CurrentDataType changes on the proxy and swaps its child when
 * the type changes, so the editor follows type switches without the proxy keeping it alive.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using Dravevio.LogicController.Gui.Properties;
using JetBrains.Annotations;
using System;
using System.Windows.Data;
using System.ComponentModel;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
  public class ConnectionInPointEditor : ITypeEditor
  {

    public FrameworkElement ResolveEditor(PropertyItem propertyItem)
    {
      if ((propertyItem.Value as IValueProxy).CanEditVisibility)
      {
        var panel = new Grid();
        panel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        panel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        var valueEditor = CreateValueEditor(propertyItem);
        Grid.SetColumn(valueEditor, 0);
        valueEditor.HorizontalAlignment = HorizontalAlignment.Left;
        panel.Children.Add(valueEditor);
        var visibvilityCheckbox = CreateVisibvilityCheckbox(propertyItem);
        visibvilityCheckbox.MinWidth = 10;
        visibvilityCheckbox.HorizontalAlignment = HorizontalAlignment.Right;
        Grid.SetColumn(visibvilityCheckbox, 1);
        panel.Children.Add(visibvilityCheckbox);
        return panel;
      }
      return null;
    }

    private static FrameworkElement CreateValueEditor(PropertyItem propertyItem)
    {
      // The constructor already runs UpdateContent. This second call changes nothing once a data
      // type has been recorded, and it tries again only if the first call left _editorDataType
      // null because CanEditValue was not true.
      var selector = new ControlProxy(propertyItem);
      selector.UpdateContent(propertyItem);
      return selector;
    }

    private class ControlProxy : Decorator, IWeakEventListener
    {
      private readonly PropertyItem _propertyItem;

      /// <summary>
      /// Data type the current child was built for. It stays null until a control has been created,
      /// and while it is null every UpdateContent call tries again.
      /// </summary>
      private Datatype? _editorDataType;

      public ControlProxy([NotNull] PropertyItem propertyItem)
      {
        _propertyItem = propertyItem;
        var proxy = (IValueProxy)propertyItem.Value;
        // Weak registration means the proxy does not keep this control alive, and only
        // CurrentDataType changes are delivered.
        PropertyChangedEventManager.AddListener(proxy, this, "CurrentDataType");
        UpdateContent(_propertyItem);
      }

      public void UpdateContent(PropertyItem propertyItem)
      {
        var valueProxy = (IValueProxy)propertyItem.Value;
        var dataType = valueProxy.CurrentDataType;
        // Rebuilds only when the type differs from the recorded one. Example: recorded Int and the
        // proxy now reports Bool, so a new control is created; if both are Int, the existing child
        // is kept.
        if (dataType != _editorDataType || _editorDataType == null)
        {
          // CanEditValue is compared with true, so a null or false value leaves both the old child
          // and the recorded type unchanged.
          if (valueProxy.CanEditValue == true)
          {
            _editorDataType = valueProxy.CurrentDataType;
            FrameworkElement control = ValueTypeEditorFactory.Lookup(propertyItem);
            Binding visBinding = PropertyItemBinding.GetVisibilityBinding(propertyItem);
            if (control is CheckBox)
            {
              control.Margin = PropertyGridValueStyle.ValueMargin;
            }
            control.VerticalAlignment = VerticalAlignment.Center;
            // Visibility follows Value.CanEditValue through PropertyItemBinding, so the control
            // hides when the value becomes non-editable.
            control.SetBinding(UIElement.VisibilityProperty, visBinding);

            this.Child = control;
          }
        }
      }

      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
        if (managerType == typeof(PropertyChangedEventManager))
        {
          var args = (PropertyChangedEventArgs)e;
          if (args.PropertyName == "CurrentDataType")
          {
            UpdateContent(_propertyItem);
          }
          // Any event from PropertyChangedEventManager is reported as handled, even one for
          // another property name. Events from other managers return false.
          return true;
        }
        return false;
      }
    }

    private static FrameworkElement CreateVisibvilityCheckbox(PropertyItem propertyItem)
    {

      return new ConnectionPointEditorVisibvilityCheckbox(
        propertyItem,
        PropertyEditorText.ConnectionInPointVisibilityCheckboxTooltip,
        PropertyEditorText.ConnectionInPointVisibvilityCheckboxContent);
    }
  }
}
