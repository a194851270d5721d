/*
 * A toolbox category for the composite items whose descriptor is not marked imported, the
 * counterpart of the imported-blocks category; Holds drives both its visibility and the collection
 * view filter.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The composite function blocks made in this editor
    /// </summary>
    public class OwnBlocksToolboxCategory : ToolboxCategory
    {
        public OwnBlocksToolboxCategory(Order order, ObservableCollection<ToolboxItem> items, IMessageBus messageBus)
            : base(order, items, messageBus)
        {
            CollectionViewSource.GetDefaultView(items).Filter = item => Holds((ToolboxItem)item);
        }

        protected override bool Holds(ToolboxItem item)
        {
            return !((ToolboxCompositeItem)item).Descriptor.IsImported;
        }
    }
}
