/*
 * Expands the attached accordion item whenever a HelpMessage is sent on the message bus. The
 * handler is registered in OnAttached, on whichever bus the MessageBus property holds at that
 * moment, so the property must already be set when the behavior attaches.
 */
using System.Windows;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.Controls;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class HelpExpandBehavior : Behavior<AccordionItem>
    {
        public static readonly DependencyProperty MessageBusProperty = DependencyProperty.Register("MessageBus", typeof(IMessageBus), typeof(HelpExpandBehavior), new PropertyMetadata(null));
        public IMessageBus MessageBus
        {
            get { return (IMessageBus)GetValue(MessageBusProperty); }
            set { SetValue(MessageBusProperty, value); }
        }

        protected override void OnAttached()
        {
            MessageBus.Register<HelpMessage>(_ => AssociatedObject.IsExpanded = true);
        }
    }
}
