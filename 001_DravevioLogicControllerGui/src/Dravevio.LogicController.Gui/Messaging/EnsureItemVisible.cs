/*
 * Bus message naming one object plus a SelectItem flag, both set once and read by handlers.
 */
namespace Dravevio.LogicController.Gui.Messaging
{
    public class EnsureItemVisible : Message
    {
        public EnsureItemVisible(IObject item, bool selectItem)
        {
            Item = item;
            SelectItem = selectItem;
        }

        public IObject Item { get; private set; }
        public bool SelectItem { get; private set; }
    }
}
