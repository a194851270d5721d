/*
 * Object helpers for WPF data contexts, display text and LINQ to XML attributes. AsAttribute
 * returns null for values with nothing to write, and LINQ to XML skips null content.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Linq;

  using Dravevio.LogicController.Gui.Properties;

  public static class ObjectExtensions
  {
    public static bool IsConnected( this object dataContext )
    {
      // WPF places an internal NamedObject sentinel as DataContext on containers whose item was
      // removed, so that value counts as disconnected just like null.
      return dataContext != null && dataContext.GetType().FullName != "MS.Internal.NamedObject";
    }

    public static bool IsDisonnected( this object dataContext )
    {
      return !dataContext.IsConnected();
    }

    public static string Quote( this object @this )
    {
      // Sequences other than strings are quoted item by item, recursively; null becomes
      // Resources.None inside quotes, e.g. a list holding "a" and 5 gives "'a', '5'".
      return @this is IEnumerable && !( @this is string ) ? ( (IEnumerable)@this ).Cast<object>().AsString( ", ", o => @o.Quote() ) : string.Format( "'{0}'", @this ?? Resources.None );
    }

    public static XAttribute AsAttribute( this object @this, string attributeName )
    {
      if ( @this == null ) return null;
      if ( @this is string && string.IsNullOrEmpty( @this.ToString() ) ) return null;
      // A string sequence becomes one space-separated attribute value, e.g. x, y gives "x y", and
      // an empty sequence gives no attribute.
      if ( @this is IEnumerable<string> )
      {
        if ( ( (IEnumerable<string>)@this ).Any() )
        {
          return new XAttribute( attributeName, string.Join( " ", (IEnumerable<string>)@this ) );
        }

        return null;
      }

      return new XAttribute( attributeName, @this );
    }

    public static void NotNull( this object @this, Action doThis )
    {
      If.NotNull( @this, doThis );
    }
  }
}
