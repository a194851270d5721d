/*
 * Bus message carrying a sequence of selected objects, kept as given and read through Selection.
 */
using System.Collections.Generic;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class SelectionChangedMessage : Message
    {
        public SelectionChangedMessage(IEnumerable<object> selection)
        {
            Selection = selection;
        }

        public IEnumerable<object> Selection { get; private set; }
    }
}
