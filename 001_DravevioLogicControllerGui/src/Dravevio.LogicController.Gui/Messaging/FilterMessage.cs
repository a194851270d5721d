/*
 * Bus message carrying one filter string, set once and read through Filter.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class FilterMessage : Message
    {
        public FilterMessage(string filter)
        {
            Filter = filter;
        }

        public string Filter { get; private set; }
    }
}
