/*
 * Moves keyboard focus to the attached text box and selects all of its text whenever a
 * FindInvokedMessage arrives on the message bus. The handler is registered when the MessageBus
 * property is assigned, not in OnAttached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class FindCommandBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty MessageBusProperty = DependencyProperty.Register("MessageBus", typeof(IMessageBus), typeof(FindCommandBehavior), new PropertyMetadata(null, OnMessageBusChanged));
        public IMessageBus MessageBus
        {
            get { return (IMessageBus)GetValue(MessageBusProperty); }
            set { SetValue(MessageBusProperty, value); }
        }

        /// <summary>
        /// A null bus is ignored. The handler reads AssociatedObject only when a message arrives,
        /// not at registration, so the bus can be assigned before the behavior is attached to its
        /// text box.
        /// </summary>
        private static void OnMessageBusChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var behavior = (FindCommandBehavior)dependencyObject;
            var messageBus = (IMessageBus)args.NewValue;
            if (messageBus == null) return;

            messageBus.Register<FindInvokedMessage>(m =>
                                                        {
                                                            behavior.AssociatedObject.Focus();
                                                            behavior.AssociatedObject.SelectAll();
                                                        });
        }
    }
}
