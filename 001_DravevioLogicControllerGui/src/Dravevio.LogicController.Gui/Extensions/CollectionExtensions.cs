/*
 * Adds or removes every item of a sequence on a non-generic list, one item at a time.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System.Collections;

  public static class CollectionExtensions
  {
    public static void AddRange( this IList @this, IEnumerable items )
    {
      foreach ( var item in items ) @this.Add( item );
    }

    public static void RemoveRange( this IList @this, IEnumerable items )
    {
      // Each call drops a single matching entry, so duplicates in the list need duplicates in
      // items.
      foreach ( var item in items ) @this.Remove( item );
    }
  }
}
