/*
 * Keeps one list of handler delegates per message type; Register appends, Unregister removes, and
 * Send calls, one after another, every handler registered for exactly T.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Gui.Messaging
{
    /// <summary>
    /// Hands each message sent to the handlers registered for its type, in the order of their registration
    /// </summary>
    public class MessageBus : IMessageBus
    {
        private readonly Dictionary<Type, List<Delegate>> _handlers = new Dictionary<Type, List<Delegate>>();

        public void Register<T>(Action<T> handler) where T : Message
        {
            List<Delegate> handlers;
            if (!_handlers.TryGetValue(typeof(T), out handlers))
            {
                handlers = new List<Delegate>();
                _handlers.Add(typeof(T), handlers);
            }
            handlers.Add(handler);
        }

        public void Unregister<T>(Action<T> handler) where T : Message
        {
            List<Delegate> handlers;
            if (_handlers.TryGetValue(typeof(T), out handlers))
            {
                // Remove drops only the first matching delegate, so a handler registered twice
                // still gets messages once; an emptied list stays in the dictionary.
                handlers.Remove(handler);
            }
        }

        public void Send<T>(T message) where T : Message
        {
            List<Delegate> handlers;
            // The key is typeof(T), the static type at the call site, so handlers registered for a
            // base message type don't receive derived messages.
            if (_handlers.TryGetValue(typeof(T), out handlers))
            {
                // ToList copies the list first, so a handler that registers or unregisters during
                // delivery doesn't disturb this loop; such changes apply from the next Send.
                handlers.ToList().ForEach(handler => ((Action<T>)handler)(message));
            }
        }

        public void Send<T>() where T : Message, new()
        {
            Send(new T());
        }
    }
}
