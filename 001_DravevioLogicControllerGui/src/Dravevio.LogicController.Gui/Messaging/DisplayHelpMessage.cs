/*
 * Bus message that carries a sequence of items, kept as given and read through Items by its
 * handlers.
 */
using System.Collections.Generic;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class DisplayHelpMessage : Message
    {
        public DisplayHelpMessage(IEnumerable<object> items)
        {
            Items = items;
        }

        public IEnumerable<object> Items { get; private set; }
    }
}
