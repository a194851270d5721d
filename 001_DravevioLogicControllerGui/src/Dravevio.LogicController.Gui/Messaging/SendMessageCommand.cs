using System;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Sends the message made from the command parameter on execution
    /// </summary>
    public class SendMessageCommand<T> : RelayCommand where T : Message
    {
        /// <summary>
        /// createMessage runs on every execution, so each send carries a message built from that
        /// execution's parameter.
        /// </summary>
        public SendMessageCommand(IMessageBus messageBus, Func<object, T> createMessage, Predicate<object> canExecute = null)
            : base(parameter => messageBus.Send(createMessage(parameter)), canExecute)
        {
        }
    }
}
