/*
 * Builds the property-grid editor for a connection output point as a two-column grid. If the value
 * is an IOutPointValueProxy whose Point is an IVisualStatusConnectionPoint, the grid gets an
 * idle-time number box with an "ms" label and a visibility checkbox in the second column. Other
 * proxies that allow editing visibility get only the checkbox, and any other value yields the
 * empty grid. The idle box binds to the proxy's Time through TimeSpanConverter, and its visibility
 * uses the inverted CanEditValue binding from PropertyItemBinding.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using Dravevio.LogicController.Gui.Converter;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    public class ConnectionOutPointEditor : ITypeEditor
    {
        /// <summary>
        /// This Method is called by the infrastructure to generate the View for Editing
        /// </summary>
        /// <param name="propertyItem">PropertyItem of the Property to edit</param>
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            Grid result = new Grid();
            result.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            result.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Values that are not this proxy skip both branches, so the caller still receives an
            // empty grid and never null.
            if (propertyItem.Value is IOutPointValueProxy proxy)
            {
                // The visual-status check comes first, so such a point gets the checkbox even when
                // CanEditVisibility is false.
                if (proxy.Point is IVisualStatusConnectionPoint)
                {
                    CreateIdleTextBox(propertyItem, result, 0);
                    CreateVisibvilityCheckbox(propertyItem, result, 1);
                }
                else if (proxy.CanEditVisibility)
                {
                    CreateVisibvilityCheckbox(propertyItem, result, 1);
                }
            }

            return result;
        }

        private void CreateIdleTextBox(PropertyItem propertyItem, Grid panel, int column)
        {
            UIntegerUpDown idleInputBox = new UIntegerUpDown
            {
                Width = 50,
            };
            // Every instance shares this fixed automation id, which lets UI Automation locate the
            // box.
            AutomationProperties.SetAutomationId(idleInputBox, "PropertyGrid.Input.Idle");
            // The lower bound of zero keeps the box from stepping to negative values.
            idleInputBox.Minimum = 0;
            Binding binding = new Binding("Time")
            {
                Source = propertyItem.Value,
                Converter = new TimeSpanConverter(),
                Mode = (propertyItem.IsReadOnly) ? BindingMode.OneWay : BindingMode.Default
            };
            idleInputBox.SetBinding(UIntegerUpDown.ValueProperty, binding);
            idleInputBox.VerticalAlignment = VerticalAlignment.Center;
            // isReverse is true here, which inverts the mapping that CreateValueEditor uses, so
            // the box and label are shown in the opposite CanEditValue state.
            Binding visBinding = PropertyItemBinding.GetVisibilityBinding(propertyItem, true);
            idleInputBox.SetBinding(UIElement.VisibilityProperty, visBinding);
            idleInputBox.Margin = PropertyGridValueStyle.ValueMargin;
            // No column is set on the box, so it sits in grid column 0 whatever the column
            // argument is; only the label uses that argument.
            panel.Children.Add(idleInputBox);

            TextBlock msText = new TextBlock();
            msText.Text = "ms";
            msText.Margin = new Thickness(2, 0, 2, 0);
            // The label shares the same binding, so it appears and hides together with the box.
            msText.SetBinding(FrameworkElement.VisibilityProperty, visBinding);
            Grid.SetColumn(msText, column);
            panel.Children.Add(msText);
        }

        private static void CreateValueEditor(PropertyItem propertyItem, StackPanel panel)
        {
            FrameworkElement control = ValueTypeEditorFactory.Lookup(propertyItem);
            Binding binding = PropertyItemBinding.GetVisibilityBinding(propertyItem, false);

            control.SetBinding(UIElement.VisibilityProperty, binding);
            control.Margin = PropertyGridValueStyle.ValueMargin;
            // The looked-up control is disabled, so it only displays the value. It is shown under
            // the non-inverted CanEditValue binding.
            control.IsEnabled = false;
            panel.Children.Add(control);
        }

        private static void CreateVisibvilityCheckbox(PropertyItem propertyItem, Grid panel, int column)
        {
            ConnectionPointEditorVisibvilityCheckbox vis = new ConnectionPointEditorVisibvilityCheckbox(
                propertyItem,
                PropertyEditorText.ConnectionOutPointVisibilityCheckboxTooltip,
                PropertyEditorText.ConnectionOutPointVisibvilityCheckboxContent);

            Grid.SetColumn(vis, column);
            panel.Children.Add(vis);
        }
    }
}
