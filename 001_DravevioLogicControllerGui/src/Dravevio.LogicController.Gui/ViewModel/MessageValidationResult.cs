/*
 * Validation result that counts as successful only when no message is given. Otherwise the message
 * is formatted with the given arguments and kept for display.
 */
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.ViewModel
{
    public class MessageValidationResult : ValidationResult
    {
        private readonly string _message;

        public MessageValidationResult(string message = null, params object[] args)
            : base(message == null)
        {
            // Formatting runs only when there is a message, so a successful result keeps a null
            // Message and ToString returns null.
            _message = message != null ? string.Format(message, args) : null;
        }

        public string Message
        {
            get { return _message; }
        }

        public override string ToString()
        {
            return _message;
        }
    }
}
