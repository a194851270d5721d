/*
 * Groups toolbox items under one Order value, expanded by default, and derives whether it is shown
 * from its items. It makes itself the parent category of each item it gets at construction, and
 * raises IsVisible again whenever a filter message arrives or its item list changes, so that the
 * view queries it anew.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.ViewModel
{
    public class ToolboxCategory : NotificationObject
    {
        private bool _isExpanded = true;

        public ToolboxCategory(Order order, ObservableCollection<ToolboxItem> items, IMessageBus messageBus)
        {
            Order = order;
            Items = items;
            items.ToList().ForEach(item => item.ParentCategory = this);
            messageBus.Register<FilterMessage>(_ => OnPropertyChanged(() => IsVisible));
            items.CollectionChanged += (sender, args) => OnPropertyChanged(() => IsVisible);
        }

        public Order Order { get; private set; }

        public string Name
        {
            get { return Order.ToString(); }
        }

        public ObservableCollection<ToolboxItem> Items { get; private set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(_isExpanded, value, isExpanded => _isExpanded = isExpanded); }
        }

        /// <summary>
        /// Shown while one of its items passes the filter
        /// </summary>
        public bool IsVisible
        {
            // A category with no items, or none that pass, is hidden.
            get { return Items.Any(item => item.IsVisible && Holds(item)); }
        }

        /// <summary>
        /// The base category holds every item; subclasses override this to keep a subset.
        /// </summary>
        protected virtual bool Holds(ToolboxItem item)
        {
            return true;
        }
    }
}
