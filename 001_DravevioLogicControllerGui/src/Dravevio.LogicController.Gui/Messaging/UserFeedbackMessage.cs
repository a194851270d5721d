/*
 * Bus message carrying a text plus the message box buttons and icon to show; only ShouldExecute is
 * writable, so a handler can set it for the sender, since MessageBus calls handlers synchronously
 * inside Send.
 */
using System.Windows;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Asks the user; ShouldExecute tells whether the user agreed
    /// </summary>
    public class UserFeedbackMessage : Message
    {
        public UserFeedbackMessage(string text, MessageBoxButton buttons, MessageBoxImage icon)
        {
            Text = text;
            Buttons = buttons;
            Icon = icon;
        }

        public string Text { get; private set; }
        public MessageBoxButton Buttons { get; private set; }
        public MessageBoxImage Icon { get; private set; }
        public bool ShouldExecute { get; set; }
    }
}
