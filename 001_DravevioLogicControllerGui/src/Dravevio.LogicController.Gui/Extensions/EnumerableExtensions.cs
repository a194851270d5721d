/*
 * Sequence helpers for the GUI. They pick runtime elements out of visual elements and check name
 * uniqueness, turn items into separated text, compare sequences, and shift point sets to the
 * origin. The text overload that takes a group size sends the selected strings through Each. Each
 * uses the private Batch to split them into groups and puts a filler value between the groups.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;

  using Dravevio.LogicController.Gui.Elements;
  using Dravevio.LogicController.Gui.Properties;

  public static class EnumerableExtensions
  {
    /// <summary>
    /// Keeps only the IVisualRuntimeElement entries and skips other element kinds.
    /// </summary>
    public static IEnumerable<IVisualRuntimeElement> WithName( this IEnumerable<IVisualElement> @this )
    {
      return @this.OfType<IVisualRuntimeElement>();
    }

    /// <summary>
    /// True when no runtime element already has the name, so an empty sequence, or one holding only
    /// non-runtime elements, always passes.
    /// </summary>
    public static bool IsNameUnique( this IEnumerable<IVisualElement> @this, string name )
    {
      return @this.WithName().All( element => element.Name != name );
    }

    public static string AsString<T>( this IEnumerable<T> @this, string seperator, Func<T, string> selector = null )
    {
      if ( selector == null ) return string.Join<T>( seperator, @this );

      return string.Join( seperator, @this.Select( selector ) );
    }

    /// <summary>
    /// With a selector, a what entry goes between every eachItem strings: a,b,c,d,e with eachItem 2
    /// and separator ", " give "a, b, W, c, d, W, e" for what W.
    /// </summary>
    public static string AsString<T>(
      this IEnumerable<T> @this, string seperator, int eachItem = int.MaxValue,
      string what = null, Func<T, string> selector = null)
    {
      if (selector == null) return string.Join<T>(seperator, @this);

      return string.Join(seperator, @this.Select(selector).Each(eachItem, () => what));
    }

    public static string AsString<T>( this IEnumerable<T> @this )
    {
      return string.Join<T>( ", ", @this );
    }

    public static string AsString( this IEnumerable @this )
    {
      // A null sequence is treated as empty and gives an empty string.
      return string.Join( ", ", ( @this ?? new object[0] ).Cast<object>() );
    }

    public static string FirstName( this IEnumerable<IVisualElement> @this )
    {
      // Throws on an empty sequence; layout elements report their Text in place of a Name.
      var first = @this.First();
      return first is IVisualLayoutElement ? ( (IVisualLayoutElement)first ).Text : first.Name;
    }

    public static bool AreEquivalent<T>( this IEnumerable<T> @this, IEnumerable<T> items )
    {
      // Needs equal counts and no element of this outside items; Except compares distinct values,
      // so multiplicity is checked only through the totals.
      return @this.Count() == items.Count() && !@this.Except( items ).Any();
    }

    public static int IndexOf<T>( this IEnumerable<T> @this, T item )
    {
      return @this.ToList().IndexOf( item );
    }

    /// <summary>
    /// Moves all points so the smallest X and Y become zero, e.g. (3,5),(4,7) become (0,0),(1,2);
    /// an empty input throws from Min.
    /// </summary>
    public static IEnumerable<Point> Normalize( this IEnumerable<Point> @this )
    {
      var points = @this.ToList();
      var topLeft = new Point( points.Min( point => point.X ), points.Min( point => point.Y ) );
      return points.Select( point => new Point( point.X - topLeft.X, point.Y - topLeft.Y ) );
    }

    /// <summary>
    /// Fills a fresh array for each group so earlier yielded groups are never overwritten; a
    /// shorter last group is cut to its filled length with Take.
    /// </summary>
    private static IEnumerable<IEnumerable<T>> Batch<T>( this IEnumerable<T> source, int size )
    {
      T[] batch = null;
      var index = 0;
      foreach ( var item in source )
      {
        if ( batch == null ) batch = new T[size];

        batch[index++] = item;
        if ( index != size ) continue;

        yield return batch;
        batch = null;
        index = 0;
      }

      if ( batch != null && index > 0 ) yield return batch.Take( index );
    }

    /// <summary>
    /// count must be positive, since with zero Batch writes into an empty array and throws; what
    /// runs once between groups and never after the last.
    /// </summary>
    public static IEnumerable<T> Each<T>( this IEnumerable<T> @this, int count, Func<T> what )
    {
      var batches = @this.Batch( count ).ToArray();
      for ( var batchIndex = 0; batchIndex < batches.Count(); batchIndex++ )
      {
        var batch = batches[batchIndex];
        foreach ( var item in batch ) yield return item;

        if ( batchIndex + 1 < batches.Length )
        {
          yield return what();
        }
      }
    }
  }
}
