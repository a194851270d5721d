/*
 * Fills the inner list directly, then raises one reset for all the items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Dravevio.LogicController.Gui.Extensions
{
    /// <summary>
    /// An observable collection that adds a range of items with one notification.
    /// </summary>
    public class SmartObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            // Throws if called from a CollectionChanged handler while other handlers are
            // listening.
            CheckReentrancy();
            foreach (var item in items)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // A reset is raised because WPF collection views reject multi-item add events; an
            // empty range still notifies.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
