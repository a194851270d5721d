/*
 * Rect helpers for centring, scaling, halving and growing. Each one returns a new Rect and leaves
 * its input unchanged.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System.Windows;

  public static class RectExtensions
  {
    public static Point CenterPoint( this Rect @this )
    {
      // E.g. left 10, top 20, width 40 and height 10 give a centre of (30,25).
      return new Point( @this.Left + @this.Width / 2, @this.Top + @this.Height / 2 );
    }

    public static Rect CenteredRect( this Rect @this, double width, double height )
    {
      var center = @this.CenterPoint();
      var newLeft = center.X - width / 2;
      var newTop = center.Y - height / 2;
      // Keeps the centre and replaces the size, e.g. centre (30,25) with 20 by 4 gives left 20,
      // top 23.
      return new Rect( newLeft, newTop, width, height );
    }

    public static Rect Scale( this Rect @this, double scaling )
    {
      // Scales the position as well as the size, so the result moves away from or toward the
      // origin.
      return new Rect( @this.X * scaling, @this.Y * scaling, @this.Width * scaling, @this.Height * scaling );
    }

    public static Rect UpperHalf( this Rect @this )
    {
      return new Rect( @this.Left, @this.Top, @this.Width, @this.Height / 2 );
    }

    public static Rect InflateThis( this Rect @this, double width, double height )
    {
      // The copy keeps the caller's Rect unchanged; Inflate widens each side by width and height,
      // so the total grows by twice each.
      var inflated = new Rect( @this.TopLeft, @this.Size );
      inflated.Inflate( width, height );
      return inflated;
    }

    public static Rect InflateThis( this Rect @this, double extend )
    {
      var inflated = new Rect( @this.TopLeft, @this.Size );
      inflated.Inflate( extend, extend );
      return inflated;
    }


    public static Rect LowerHalf( this Rect @this )
    {
      // The top moves down by half the height, e.g. top 20 and height 10 give top 25 and height 5.
      return new Rect( @this.Left, @this.Top + @this.Height / 2, @this.Width, @this.Height / 2 );
    }
  }
}
