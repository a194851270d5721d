/*
 * Starts a copy drag-and-drop of an element's DataContext when the pointer leaves the element
 * while the left button is held. Pressing the button subscribes the MouseLeave handler and
 * releasing it unsubscribes, so a plain click starts nothing. Around the blocking DoDragDrop call,
 * it sends a DragImageMessage holding a snapshot of the element, and afterwards a second one
 * holding null.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class StartDragBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty MessageBusProperty = DependencyProperty.Register("MessageBus", typeof(IMessageBus), typeof(StartDragBehavior), new PropertyMetadata(null));
        public IMessageBus MessageBus
        {
            get { return (IMessageBus)GetValue(MessageBusProperty); }
            set { SetValue(MessageBusProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseLeftButtonDown += (sender, args) => AssociatedObject.MouseLeave += AssociatedObjectOnMouseLeave;
            AssociatedObject.PreviewMouseLeftButtonUp += (sender, args) => AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
        }

        private void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            if (AssociatedObject.DataContext != null)
            {
                // Unsubscribing before the drag means at most one drag starts per button press.
                AssociatedObject.MouseLeave -= AssociatedObjectOnMouseLeave;
                SendDragImage();
                // The data format is the DataContext's runtime type, so a drop target has to ask
                // for that type to read the data.
                var data = new DataObject(AssociatedObject.DataContext.GetType(), AssociatedObject.DataContext);
                // DoDragDrop blocks until the drop completes or is cancelled, so the removing
                // SendDragImage call runs only after the drag has ended.
                DragDrop.DoDragDrop(AssociatedObject, data, DragDropEffects.Copy);
                SendDragImage(true);
            }
        }

        /// <summary>
        /// When no message bus is set, no image message is sent, but the drag itself still runs.
        /// </summary>
        private void SendDragImage(bool remove = false)
        {
            var messagebus = MessageBus;
            if (messagebus != null)
            {
                messagebus.Send(new DragImageMessage(remove ? null : AssociatedObject.ToImageSource()));
            }
        }
    }
}
