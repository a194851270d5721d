/*
 * Sends a DisplayHelpMessage carrying the tree view's selected item, wrapped in a one-element
 * array, when the selection changes or the tree gets keyboard focus. MessageBus is read each time
 * an event fires, not at attach time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class TreeViewSelectionBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty MessageBusProperty = DependencyProperty.Register("MessageBus", typeof(IMessageBus), typeof(TreeViewSelectionBehavior), new PropertyMetadata(null));
        public IMessageBus MessageBus
        {
            get { return (IMessageBus)GetValue(MessageBusProperty); }
            set { SetValue(MessageBusProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.SelectedItemChanged += (s, a) => MessageBus.Send(new DisplayHelpMessage(new object[] { AssociatedObject.SelectedItem }));
            // GotKeyboardFocus bubbles, so focus moving onto any item inside the tree also sends
            // the message. The sent item is null when nothing is selected.
            AssociatedObject.GotKeyboardFocus += (s, a) => MessageBus.Send(new DisplayHelpMessage(new object[] { AssociatedObject.SelectedItem }));
        }
    }
}
