/*
 * Builds the rectangle spanned by two points in any order, e.g. (5,1) and (2,4) give left 2, top
 * 1, width 3 and height 3.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System;
  using System.Windows;

  public static class PointExtensions
  {
    public static Rect BoundingRect( this Point @this, Point other )
    {
      var left = Math.Min( @this.X, other.X );
      var top = Math.Min( @this.Y, other.Y );

      var right = Math.Max( @this.X, other.X );
      var bottom = Math.Max( @this.Y, other.Y );
      return new Rect( new Point( left, top ), new Point( right, bottom ) );
    }
  }
}
