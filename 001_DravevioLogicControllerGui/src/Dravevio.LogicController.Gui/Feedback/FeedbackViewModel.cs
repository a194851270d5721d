using System.Windows;
using Dravevio.LogicController.Gui.Messaging;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Feedback
{
    /// <summary>
    /// Tells the user: a short note (FeedbackMessage) stays shown until the next one; a question or error
    /// (UserFeedbackMessage) opens a message box and the answer goes back in the message
    /// </summary>
    public class FeedbackViewModel : ViewModelBase
    {
        private string _text;

        public FeedbackViewModel(IMessageBus messageBus)
        {
            // A new note replaces the shown text.
            messageBus.Register<FeedbackMessage>(message => Text = message.Text);
            messageBus.Register<UserFeedbackMessage>(Ask);
        }

        public string Text
        {
            get { return _text; }
            private set { Set(_text, value, text => _text = text); }
        }

        private static void Ask(UserFeedbackMessage message)
        {
            // MessageBox blocks until answered, and its caption is empty.
            var result = MessageBox.Show(message.Text, string.Empty, message.Buttons, message.Icon);
            // Only OK or Yes lets the command run. No, Cancel or closing the box give false.
            message.ShouldExecute = result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
        }
    }
}
