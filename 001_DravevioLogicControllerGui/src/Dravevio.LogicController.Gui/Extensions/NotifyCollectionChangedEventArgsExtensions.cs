/*
 * Applies a collection-change event to another collection so that a derived collection can follow
 * its source. Each changed item can be mapped through a selector on the way. Only items of TSource
 * are carried over, because OfType drops every other item in the event. A null target makes the
 * call do nothing.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Linq;

  using Dravevio.LogicController.Extensions;

  public static class NotifyCollectionChangedEventArgsExtensions
  {
    public static void Update<T>( this NotifyCollectionChangedEventArgs @this, ICollection<T> target )
    {
      Update<T, T>(@this, target, item => item );
    }

    public static void Update<TSource, TTarget>(
        this NotifyCollectionChangedEventArgs @this, ICollection<TTarget> target, Func<TSource, TTarget> selector )
    {
      if ( target != null )
      {
        switch ( @this.Action )
        {
          case NotifyCollectionChangedAction.Add:
            @this.NewItems.OfType<TSource>().Select( selector ).Foreach( target.Add );
            break;
          case NotifyCollectionChangedAction.Remove:
            @this.OldItems.OfType<TSource>().Select( selector ).Foreach( item => target.Remove( item ) );
            break;
          case NotifyCollectionChangedAction.Replace:
            // Replace is done as remove then add, so the new items end up wherever target.Add puts
            // them, not at the replaced position.
            @this.OldItems.OfType<TSource>().Select( selector ).Foreach( item => target.Remove( item ) );
            @this.NewItems.OfType<TSource>().Select( selector ).Foreach( target.Add );
            break;
          // A move changes only positions, and the target is left as is.
          case NotifyCollectionChangedAction.Move:
            break;
          case NotifyCollectionChangedAction.Reset:
            // Reset events carry no item lists, so the target is only emptied here.
            target.Clear();
            break;
          default:
            // Any action value outside the five known ones throws.
            throw new ArgumentOutOfRangeException();
        }
      }
    }
  }
}
