/*
 * Runs an action and turns any exception it throws into a log entry plus an error message box
 * request sent on the bus.
 */
using System;
using System.Windows;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Runs an action; an error is logged and shown to the user
    /// </summary>
    public class UserMessageErrorHandler
    {
        private readonly IMessageBus _messageBus;
        private readonly ILogger _logger;

        public UserMessageErrorHandler(IMessageBus messageBus, ILogger logger)
        {
            _messageBus = messageBus;
            _logger = logger;
        }

        public void Handle(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Logging comes first, so the error is recorded even if a handler of the feedback
                // message throws; such a throw leaves Handle uncaught.
                _logger.Error(e);
                // The exception text is shown with only an OK button, and Handle then returns
                // normally to its caller.
                _messageBus.Send(new UserFeedbackMessage(e.Message, MessageBoxButton.OK, MessageBoxImage.Error));
            }
        }
    }
}
