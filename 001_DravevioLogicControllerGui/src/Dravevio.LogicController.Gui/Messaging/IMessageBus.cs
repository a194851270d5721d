/*
 * Contract of a typed bus: handlers register per message type, and Send delivers to them;
 * parameterless Send builds the message itself.
 */
using System;

namespace Dravevio.LogicController.Gui.Messaging
{
    public interface IMessageBus
    {
        void Register<T>(Action<T> handler) where T : Message;
        void Unregister<T>(Action<T> handler) where T : Message;
        void Send<T>(T message) where T : Message;
        void Send<T>() where T : Message, new();
    }
}
