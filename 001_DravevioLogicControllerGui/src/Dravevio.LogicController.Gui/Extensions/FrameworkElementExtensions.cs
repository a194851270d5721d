/*
 * WPF helpers for element geometry, snapshots and visual tree searches. ToImageSource renders an
 * element onto a white bitmap, and AsPng encodes that bitmap into a PNG stream. The parent
 * searches walk upward from the element itself through VisualTreeHelper.GetParent. The child
 * searches go depth-first through GetChildren and return the first match in document order.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;

  public static class FrameworkElementExtensions
  {

    /// <summary>
    /// Uses the element's own coordinate space, so the origin is always 0,0 and the size is the
    /// laid-out size.
    /// </summary>
    public static Rect Bounds( this FrameworkElement @this )
    {
      return new Rect( 0, 0, @this.ActualWidth, @this.ActualHeight );
    }

    /// <summary>
    /// Maps both corners into the coordinates of relativeTo; building the Rect from two points
    /// orders the corners, so the result is valid even if a transform flips them.
    /// </summary>
    public static Rect BoundsRelativeTo( this FrameworkElement @this, UIElement relativeTo )
    {
      var topLeft = @this.TranslatePoint( new Point(), relativeTo );
      var bottomRight = @this.TranslatePoint( new Point( @this.ActualWidth, @this.ActualHeight ), relativeTo );
      return new Rect( topLeft, bottomRight );
    }


    /// <summary>
    /// Rendered at 96 DPI with sizes truncated to whole pixels. White is painted first so
    /// transparent areas come out white, and Freeze makes the result read-only and usable across
    /// threads.
    /// </summary>
    public static ImageSource ToImageSource( this FrameworkElement @this )
    {
      var bitmap = new RenderTargetBitmap(
        (int)@this.ActualWidth, (int)@this.ActualHeight, 96, 96, PixelFormats.Pbgra32 );

      var drawingVisual = new DrawingVisual();
      using ( DrawingContext drawingContext = drawingVisual.RenderOpen() )
      {
        var size = new Size( @this.ActualWidth, @this.ActualHeight );
        var visualBrush = new VisualBrush( @this );
        drawingContext.DrawRectangle( Brushes.White, null, new Rect( new Point(), size ) );
        drawingContext.DrawRectangle( visualBrush, null, new Rect( new Point(), size ) );
      }

      bitmap.Render( drawingVisual );
      bitmap.Freeze();

      return bitmap;
    }

    public static Stream AsPng( this FrameworkElement @this )
    {
      var encoder = new PngBitmapEncoder();
      // The cast holds because ToImageSource returns a RenderTargetBitmap.
      encoder.Frames.Add( BitmapFrame.Create( (RenderTargetBitmap)@this.ToImageSource() ) );
      
      var stream = new MemoryStream();
      encoder.Save( stream );
      // Rewound so the caller reads the PNG from the start; the caller owns and must dispose the
      // stream.
      stream.Position = 0;
      return stream;
    }


    /// <summary>
    /// Tests the element itself first. The walk stops with null when a parent is missing or is not
    /// a UIElement.
    /// </summary>
    public static T FindVisualParent<T>( this UIElement element ) where T : UIElement
    {
      for ( var current = element; current != null; current = VisualTreeHelper.GetParent( current ) as UIElement )
      {
        var castedCurrent = current as T;
        if ( castedCurrent != null ) return castedCurrent;
      }

      return default( T );
    }

    public static T FindVisualParent<T>( this UIElement element, Predicate<T> predicate ) where T : UIElement
    {
      for ( var current = element; current != null; current = VisualTreeHelper.GetParent( current ) as UIElement )
      {
        var castedCurrent = current as T;
        if ( castedCurrent != null && predicate( castedCurrent ) ) return castedCurrent;
      }

      return default( T );
    }

    /// <summary>
    /// Lazy: each step asks for the current child count again, so the tree should not change during
    /// enumeration.
    /// </summary>
    public static IEnumerable<DependencyObject> GetChildren( this DependencyObject @this )
    {
      for ( var childIndex = 0; childIndex < VisualTreeHelper.GetChildrenCount( @this ); childIndex++ )
      {
        yield return VisualTreeHelper.GetChild( @this, childIndex );
      }
    }

    /// <summary>
    /// With exactlyTyped, derived types do not match. A type match whose Name differs is not
    /// returned, but its subtree is still searched.
    /// </summary>
    public static T FindVisualChild<T>( this DependencyObject start, string name = null, Boolean exactlyTyped = true ) where T : DependencyObject
    {
      if ( start != null )
      {
        foreach ( DependencyObject child in start.GetChildren() )
        {
          if ( ( exactlyTyped ? child.GetType() == typeof( T ) : child is T ) )
          {
            if ( name == null )
            {
              return (T)child;
            }
            if ( ( child is FrameworkElement ) && ( (FrameworkElement)child ).Name == name )
            {
              return (T)child;
            }
          }

          var foundChild = FindVisualChild<T>( child, name, exactlyTyped );
          if ( foundChild != null )
          {
            return foundChild;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Matches only children whose type is exactly T and then asks the predicate; subclasses of T
    /// are passed over but their subtrees are searched.
    /// </summary>
    public static T FindVisualChild<T>( this DependencyObject start, Predicate<T> thisOne ) where T : DependencyObject
    {
      if ( start != null )
      {
        foreach ( DependencyObject child in start.GetChildren() )
        {
          if ( ( child.GetType() == typeof( T ) ) && thisOne( (T)child ) )
          {
            return (T)child;
          }

          var foundChild = FindVisualChild( child, thisOne );
          if ( foundChild != null )
          {
            return foundChild;
          }
        }
      }
      return null;
    }
  }
}
