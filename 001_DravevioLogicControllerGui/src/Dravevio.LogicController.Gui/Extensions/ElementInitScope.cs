using System;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Extensions
{
    /// <summary>
    /// Encloses the creation of elements (e.g. pasting): when all of them are in, the property grid is built anew.
    /// </summary>
    public class ElementInitScope : IDisposable
    {
        /// <summary>
        /// Nothing is sent on construction. The refresh is sent on each Dispose, so wrap the
        /// creation in a using block.
        /// </summary>
        private readonly IMessageBus _messageBus;

        public ElementInitScope(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        public void Dispose()
        {
            _messageBus.Send<RefreshPropertyGridMessage>();
        }
    }
}
