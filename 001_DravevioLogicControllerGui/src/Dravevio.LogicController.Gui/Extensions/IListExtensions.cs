/*
 * Syncs a list to a sequence: it first removes items not in the sequence, then appends the missing
 * ones.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System.Collections.Generic;
  using System.Linq;

  public static class IListExtensions
  {
    public static void Setup<T>( this IList<T> @this, IEnumerable<T> items )
    {
      @this.Except( items ).ToList().ForEach( subtype => @this.Remove( subtype ) );
      items.Except( @this ).ToList().ForEach( @this.Add );
    }
  }
}
