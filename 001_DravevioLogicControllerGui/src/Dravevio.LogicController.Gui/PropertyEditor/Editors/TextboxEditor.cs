/*
 * Resolves a plain text editor for a property grid item: a TextBox carrying
 * TextboxValidationBehavior, with its Text bound to the item's Value. GroupAddressPropertyProxy
 * and the Remark property of LayoutElementPropertyDescriptorBase select it through
 * EditorAttribute.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor.Editors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using Dravevio.LogicController.Gui.Behaviors;

    using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

    using Interaction = System.Windows.Interactivity.Interaction;

    public class TextboxEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem)
        {
            var textBox = new TextBox();

            var textboxValidationBehavior = new TextboxValidationBehavior();
            Interaction.GetBehaviors(textBox).Add(textboxValidationBehavior);

            var binding = new Binding("Value")
                              {
                                  Source = propertyItem,
                                  Mode = propertyItem.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay
                              };
            BindingOperations.SetBinding(
                textBox,
                TextBox.TextProperty,
                binding);

            return textBox;
        }
    }
}
