/*
 * Base view model that forwards change notifications from other objects as its own. Property
 * redirects listen weakly through PropertyChangedEventManager and re-raise each received property
 * name through OnPropertyChanged. Collection redirects pair a source sequence with an observable
 * target through creator and find delegates. Both lists keep the listener objects referenced for
 * the view model's lifetime, which the weak event manager does not do. RedirectionEndsNow, called
 * from Dispose before the base class, detaches them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Dravevio.LogicController.Extensions;
using JetBrains.Annotations;
using Timer = System.Timers.Timer;

namespace Dravevio.LogicController.Gui.ViewModel
{
  public abstract class ViewModelBase : NotificationObject
  {
    /// <summary>
    /// The list is non-generic because each collection redirect is a differently closed generic
    /// type.
    /// </summary>
    private readonly ArrayList _collectionChangedRedirects = new ArrayList();
    private readonly List<PropertyChangedRedirect> _propertyChangedEventRedirects = new List<PropertyChangedRedirect>();

    protected void FillAndRegisterRedirect<TSource, TTarget>([NotNull] IEnumerable<TSource> source, [NotNull] ObservableCollection<TTarget> target, [NotNull] Func<TSource, TTarget> creator, [NotNull] Func<TSource, TTarget> find)
    {
      // Existing items are copied first, in source order, before the listener is registered.
      source.ToList().ForEach(src => target.Add(creator(src)));
      _collectionChangedRedirects.Add(new CollectionChangedWeakEventListener<TSource, TTarget>(source, target, creator, find));
    }

    protected void RegisterRedirect<TSource, TTarget>([NotNull] IEnumerable<TSource> source, [NotNull] ObservableCollection<TTarget> target, [NotNull] Func<TSource, TTarget> creator, [NotNull] Func<TSource, TTarget> find)
    {
      _collectionChangedRedirects.Add(new CollectionChangedWeakEventListener<TSource, TTarget>(source, target, creator, find));
    }

    protected void RegisterRedirect([NotNull] INotifyPropertyChanged source, string propertyName = null)
    {
      // A null name becomes the empty string, which PropertyChangedEventManager treats as every
      // property of the source.
      var redirect = new PropertyChangedRedirect(source, propertyName ?? string.Empty, (sender, args) => OnPropertyChanged(args.PropertyName));
      _propertyChangedEventRedirects.Add(redirect);
      PropertyChangedEventManager.AddListener(source, redirect, propertyName ?? string.Empty);
    }

    public override void Dispose()
    {
      RedirectionEndsNow();
      base.Dispose();
    }

    protected override void RedirectionEndsNow()
    {
      _propertyChangedEventRedirects.ForEach(redirect => PropertyChangedEventManager.RemoveListener(redirect.Source, redirect, redirect.Property));
      // Only collection redirects that implement IDisposable are disposed, and the list is then
      // emptied.
      _collectionChangedRedirects.OfType<IDisposable>().Foreach(redirect => redirect.Dispose());
      _collectionChangedRedirects.Clear();
    }

    private class PropertyChangedRedirect : IWeakEventListener
    {
      private readonly INotifyPropertyChanged _source;
      private readonly string _property;
      private readonly PropertyChangedEventHandler _handler;

      public PropertyChangedRedirect(INotifyPropertyChanged source, string property, PropertyChangedEventHandler handler)
      {
        _source = source;
        _property = property;
        _handler = handler;
      }

      public string Property
      {
        get { return _property; }
      }

      public INotifyPropertyChanged Source
      {
        get { return _source; }
      }

      /// <summary>
      /// Every delivered event is cast to PropertyChangedEventArgs and passed to the handler, and
      /// the result is always reported as handled.
      /// </summary>
      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
        _handler.Invoke(sender, (PropertyChangedEventArgs)e);
        return true;
      }

    }
  }
}
