/*
 * Asks the user, through the message bus, whether to save when the attached window starts closing
 * and the undo manager reports unsaved changes. UndoManager and MessageBus are dependency
 * properties set from markup. OnAttached hooks the window's Closing event. The handler sends a
 * UserFeedbackMessage and reads the user's answer from that same message object once Send returns.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class CloseConfirmationBehavior : Behavior<Window>
    {
        public static readonly DependencyProperty UndoManagerProperty = DependencyProperty.Register("UndoManager", typeof(IUndoManager), typeof(CloseConfirmationBehavior), new PropertyMetadata(null));
        public IUndoManager UndoManager
        {
            get { return (IUndoManager)GetValue(UndoManagerProperty); }
            set { SetValue(UndoManagerProperty, value); }
        }

        public static readonly DependencyProperty MessageBusProperty = DependencyProperty.Register("MessageBus", typeof(IMessageBus), typeof(CloseConfirmationBehavior), new PropertyMetadata(null));
        public IMessageBus MessageBus
        {
            get { return (IMessageBus)GetValue(MessageBusProperty); }
            set { SetValue(MessageBusProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.Closing += AssociatedObjectOnClosing;
        }

        private void AssociatedObjectOnClosing(object sender, CancelEventArgs args)
        {
            // The prompt appears only when the undo history is marked modified; otherwise the
            // close goes ahead with no message sent.
            if (UndoManager.IsModified)
            {
                var message = new UserFeedbackMessage(CommandText.UnsavedChangesCloseConfirmation,
                                                      MessageBoxButton.YesNo, MessageBoxImage.Question);
                MessageBus.Send(message);

                // ShouldExecute is read right after Send, so the receiver of UserFeedbackMessage
                // has to record the answer before Send returns; a positive answer sends a
                // SaveLayoutMessage.
                if (message.ShouldExecute)
                {
                    MessageBus.Send(new SaveLayoutMessage());
                }
            }
        }
    }
}
