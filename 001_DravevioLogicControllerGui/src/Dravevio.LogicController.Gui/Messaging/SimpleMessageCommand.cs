using System;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Sends a new message of type T on execution
    /// </summary>
    public class SimpleMessageCommand<T> : RelayCommand where T : Message, new()
    {
        /// <summary>
        /// The command parameter is ignored; every execution sends a new T.
        /// </summary>
        public SimpleMessageCommand(IMessageBus messageBus, Predicate<object> canExecute = null)
            : base(_ => messageBus.Send(new T()), canExecute)
        {
        }
    }
}
