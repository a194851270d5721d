/*
 * Sets the Rating control's default style key and turns a mouse press on an item into a new Value
 * when the control is not read-only. The handler is registered with handledEventsToo set, so it
 * still runs when an item has already marked the press handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Input = System.Windows.Input;
using System.Windows.Markup;

namespace Xceed.Wpf.Toolkit
{
    public partial class Rating : ItemsControl
    {
        static Rating()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( Rating ), new FrameworkPropertyMetadata( typeof( Rating ) ) );
        }

        public Rating() : base()
        {
            AddHandler( UIElement.MouseDownEvent, new Input.MouseButtonEventHandler( Rating_OnMouseDownEvent ), true );
        }

        void Rating_OnMouseDownEvent(object sender, Input.MouseButtonEventArgs e)
        {
            if( !ReadOnly )
            {
                // Stops at the first item under the mouse. Nothing changes when the press lands on
                // no item.
                foreach( RatingItem item in Items )
                {
                    if( item.IsMouseOver )
                    {
                        var index = item.Index;

                        if( ( Orientation == RatingOrientation.Horizontal && FillDirection == RatingFillDirection.Left ) ||
                            ( Orientation == RatingOrientation.Vertical && FillDirection == RatingFillDirection.Up ) )
                        {
                            // Example: with 5 items filling Left, clicking index 2 gives position
                            // 4, so Value becomes 4 when Exact or 0.8 otherwise.
                            index = ItemCount - ( index - 1 );
                        }

                        
                        Value = (ValueType == RatingValueType.Exact) ? index : ((double)index / (double)ItemCount);
                        break;
                    }
                }
            }
        }
    }
}
