/*
 * Decides, for one rating item, whether it is drawn filled or drawn as hovered, from a
 * multi-binding whose first four values are the item's 1-based index, the item count, the fill
 * direction and the orientation. With no parameter, values 4 and 5 are the rating value and its
 * value type. With the parameter "HOVER" in any letter case, they are the control's mouse-over
 * flag and its item collection.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.Converters
{
    public class RatingItemSelectedConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var isReverse = false;
            var index = (int)values[0];
            var itemCount = (int)values[1];
            var fillDirection = (RatingFillDirection)values[2];
            var orientation = (RatingOrientation)values[3];
            var precisionIndex = index;

            if ((orientation == RatingOrientation.Horizontal && fillDirection == RatingFillDirection.Left) ||
                (orientation == RatingOrientation.Vertical && fillDirection == RatingFillDirection.Up))
            {
                isReverse = true;
                // Reversed layouts count positions from the far end: with 5 items, index 1 becomes
                // position 5 and index 5 becomes position 1.
                precisionIndex = itemCount - (index - 1);
            }

            if( parameter == null )
            {
                var value = (double)values[4];
                var valueType = (RatingValueType)values[5];

                if (valueType == RatingValueType.Exact)
                {
                    value = value / (double)itemCount;
                }

                // An item fills once the value fraction passes the start of its slot. With 5 items
                // and an Exact value of 3 (0.6), position 3 starts at 0.4 and fills, while
                // position 4 starts at 0.6 and does not.
                var compareValue = (precisionIndex > 1 ? ((double)precisionIndex - 1) / (double)itemCount : 0);
                if (value <= compareValue)
                {
                    return false;
                }

                return true;
            }
            else if( parameter.ToString().ToUpper()  == "HOVER" )
            {
                var isMouseOver = (bool)values[4];
                var items = (System.Windows.Controls.ItemCollection)values[5];

                if (isMouseOver)
                {
                    // Walks the items before this position in fill order. If one of them is under
                    // the mouse, this item lies past the hovered one and is not highlighted.
                    for (var i = 0; i < precisionIndex - 1; i++)
                    {
                        RatingItem ratingItem;

                        if (!isReverse)
                        {
                            ratingItem = items[i] as RatingItem;
                        }
                        else
                        {
                            ratingItem = items[itemCount - 1 - i] as RatingItem;
                        }

                        if( ratingItem.IsMouseOver )
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        public Object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
