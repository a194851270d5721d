namespace Dravevio.LogicController.Gui
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Keeps a collection of view items in step with the collection of items they show, without keeping either alive.
    /// </summary>
    /// <typeparam name="TSource">Item of the shown collection.</typeparam>
    /// <typeparam name="TTarget">Item of the view.</typeparam>
    public class CollectionChangedWeakEventListener<TSource, TTarget> : IWeakEventListener, IDisposable
    {
        private readonly IEnumerable<TSource> _source;
        private readonly ObservableCollection<TTarget> _target;
        private readonly Func<TSource, TTarget> _creator;
        private readonly Func<TSource, TTarget> _find;
        private readonly Func<TSource, bool> _filter;

        /// <param name="source">Collection to follow; it must tell about its changes.</param>
        /// <param name="target">Collection to keep in step.</param>
        /// <param name="creator">Makes the view item of a new item.</param>
        /// <param name="find">Finds the view item of a removed item.</param>
        /// <param name="filter">The items to show; all if null.</param>
        public CollectionChangedWeakEventListener(IEnumerable<TSource> source, ObservableCollection<TTarget> target, Func<TSource, TTarget> creator, Func<TSource, TTarget> find, Func<TSource, bool> filter = null)
        {
            _source = source;
            _target = target;
            _creator = creator;
            _find = find;
            _filter = filter ?? (item => true);
            CollectionChangedEventManager.AddListener((INotifyCollectionChanged)source, this);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var args = (NotifyCollectionChangedEventArgs)e;
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                _target.Clear();
                _source.Where(_filter).ToList().ForEach(item => _target.Add(_creator(item)));
                return true;
            }

            if (args.OldItems != null)
            {
                args.OldItems.Cast<TSource>().Where(_filter).ToList().ForEach(item => _target.Remove(_find(item)));
            }

            if (args.NewItems != null)
            {
                args.NewItems.Cast<TSource>().Where(_filter).ToList().ForEach(item => _target.Add(_creator(item)));
            }

            return true;
        }

        public void Dispose()
        {
            CollectionChangedEventManager.RemoveListener((INotifyCollectionChanged)_source, this);
        }
    }
}
