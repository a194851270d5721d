/*
 * Defines the button-based element created for each rating slot. Each one carries its 1-based
 * Index and its own copies of the brush, path, padding, stroke and icon-type properties. Its
 * default style is looked up by its own type. These property defaults match those registered on
 * Rating. Rating's mouse handler reads Index and IsMouseOver from these items, and the selection
 * converter reads IsMouseOver on neighbouring items to decide hover highlighting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// ButtonBase supplies the mouse-over tracking that Rating and the converter query through
    /// IsMouseOver.
    /// </summary>
    public class RatingItem : ButtonBase
    {
        /// <summary>
        /// Points the default style key at RatingItem so its own theme style is found rather than
        /// ButtonBase's.
        /// </summary>
        static RatingItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingItem), new FrameworkPropertyMetadata(typeof(RatingItem)));
        }

        #region Constructor
        /// <summary>
        /// There is no parameterless constructor. Rating passes 1 through ItemCount here when it
        /// rebuilds its items.
        /// </summary>
        public RatingItem(int pIndex) : base()
        {
            Index = pIndex;
        }

        #endregion

        #region Brushes


        #region ActiveBorderColor

        /// <summary>
        /// Each brush property here is registered separately from Rating's property of the same
        /// name. Setting a brush on Rating therefore does not by itself change an item's value.
        /// </summary>
        public static readonly DependencyProperty ActiveBorderColorProperty =
            DependencyProperty.Register("ActiveBorderColor", typeof(Brush), typeof(RatingItem), new PropertyMetadata(Brushes.Black));

        public Brush ActiveBorderColor
        {
            get { return (Brush)GetValue(ActiveBorderColorProperty); }
            set { SetValue(ActiveBorderColorProperty, value); }
        }

        #endregion //ActiveBorderColor

        #region ActiveFillColor

        public static readonly DependencyProperty ActiveFillColorProperty =
            DependencyProperty.Register("ActiveFillColor", typeof(Brush), typeof(RatingItem), new PropertyMetadata(Brushes.Orange));

        public Brush ActiveFillColor
        {
            get { return (Brush)GetValue(ActiveFillColorProperty); }
            set { SetValue(ActiveFillColorProperty, value); }
        }

        #endregion //ActiveFillColor

        #region InactiveBorderColor

        public static readonly DependencyProperty InactiveBorderColorProperty =
            DependencyProperty.Register("InactiveBorderColor", typeof(Brush), typeof(RatingItem), new PropertyMetadata(Brushes.Blue));

        public Brush InactiveBorderColor
        {
            get { return (Brush)GetValue(InactiveBorderColorProperty); }
            set { SetValue(InactiveBorderColorProperty, value); }
        }

        #endregion //InactiveBorderColor

        #region InactiveFillColor

        public static readonly DependencyProperty InactiveFillColorProperty =
            DependencyProperty.Register("InactiveFillColor", typeof(Brush), typeof(RatingItem), new PropertyMetadata(Brushes.AliceBlue));

        public Brush InactiveFillColor
        {
            get { return (Brush)GetValue(InactiveFillColorProperty); }
            set { SetValue(InactiveFillColorProperty, value); }
        }

        #endregion //InactiveFillColor

        #region HoverBorderColor

        public static readonly DependencyProperty HoverBorderColorProperty =
            DependencyProperty.Register("HoverBorderColor", typeof(Brush), typeof(RatingItem), new PropertyMetadata(Brushes.Red));

        public Brush HoverBorderColor
        {
            get { return (Brush)GetValue(HoverBorderColorProperty); }
            set { SetValue(HoverBorderColorProperty, value); }
        }

        #endregion //HoverBorderColor

        #region HoverFillColor

        public static readonly DependencyProperty HoverFillColorProperty =
            DependencyProperty.Register("HoverFillColor", typeof(Brush), typeof(RatingItem), new PropertyMetadata(Brushes.Yellow));

        public Brush HoverFillColor
        {
            get { return (Brush)GetValue(HoverFillColorProperty); }
            set { SetValue(HoverFillColorProperty, value); }
        }

        #endregion //HoverFillColor

        #endregion //Brushes

        #region CustomPath

        /// <summary>
        /// Defaults to an empty string, as on Rating.
        /// </summary>
        public static readonly DependencyProperty CustomPathProperty =
            DependencyProperty.Register("CustomPath", typeof(string), typeof(RatingItem), new PropertyMetadata(""));

        public string CustomPath
        {
            get { return (string)GetValue(CustomPathProperty); }
            set { SetValue(CustomPathProperty, value); }
        }

        #endregion //CustomPath

        #region IconPadding

        /// <summary>
        /// Defaults to 2, as on Rating.
        /// </summary>
        public static readonly DependencyProperty IconPaddingProperty =
            DependencyProperty.Register("IconPadding", typeof(double), typeof(RatingItem), new PropertyMetadata(2d));

        public double IconPadding
        {
            get { return (double)GetValue(IconPaddingProperty); }
            set { SetValue(IconPaddingProperty, value); }
        }

        #endregion

        #region IconStrokeThickness

        /// <summary>
        /// Defaults to 1, as on Rating.
        /// </summary>
        public static readonly DependencyProperty IconStrokeThicknessProperty =
         DependencyProperty.Register("IconStrokeThickness", typeof(double), typeof(RatingItem), new PropertyMetadata(1d));

        public double IconStrokeThickness
        {
            get { return (double)GetValue(IconStrokeThicknessProperty); }
            set { SetValue(IconStrokeThicknessProperty, value); }
        }

        #endregion //IconStrokeThickness

        #region IconType

        /// <summary>
        /// Defaults to Star, as on Rating.
        /// </summary>
        public static readonly DependencyProperty IconTypeProperty =
           DependencyProperty.Register("IconType", typeof(RatingIconType), typeof(RatingItem), new PropertyMetadata(RatingIconType.Star));

        public RatingIconType IconType
        {
            get { return (RatingIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        #endregion //IconType

        #region Index

        /// <summary>
        /// The constructor always overwrites the default of 0. Items built by Rating hold 1 through
        /// ItemCount in collection order, and reversed fill directions map Index to a position as
        /// ItemCount - (Index - 1).
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(RatingItem),
                new PropertyMetadata(0));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        #endregion // Index
    }
}
