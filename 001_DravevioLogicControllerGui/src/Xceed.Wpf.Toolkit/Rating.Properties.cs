/*
 * Declares the Rating control's dependency properties and its bubbling RatingValueChanged routed
 * event. Changing ItemCount rebuilds the Items collection with one RatingItem per slot, numbered
 * from 1. Changing FillDirection runs the same rebuild with the current count. Changing Value
 * raises RatingValueChanged with the old and new values. Value counts filled items when ValueType
 * is Exact and is a fraction of ItemCount otherwise, which is how both the mouse handler and the
 * selection converter read it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public partial class Rating
    {
        #region Brushes

        #region ActiveBorderColor

        /// <summary>
        /// The six brush properties default to Black, Orange, Blue, AliceBlue, Red and Yellow, the
        /// same defaults RatingItem registers for its matching properties.
        /// </summary>
        public static readonly DependencyProperty ActiveBorderColorProperty =
            DependencyProperty.Register("ActiveBorderColor", typeof(Brush), typeof(Rating), new PropertyMetadata(Brushes.Black));

        public Brush ActiveBorderColor
        {
            get { return (Brush)GetValue(ActiveBorderColorProperty); }
            set { SetValue(ActiveBorderColorProperty, value); }
        }

        #endregion //ActiveBorderColor

        #region ActiveFillColor

        public static readonly DependencyProperty ActiveFillColorProperty =
            DependencyProperty.Register("ActiveFillColor", typeof(Brush), typeof(Rating), new PropertyMetadata(Brushes.Orange));

        public Brush ActiveFillColor
        {
            get { return (Brush)GetValue(ActiveFillColorProperty); }
            set { SetValue(ActiveFillColorProperty, value); }
        }

        #endregion //ActiveFillColor

        #region InactiveBorderColor

        public static readonly DependencyProperty InactiveBorderColorProperty =
            DependencyProperty.Register("InactiveBorderColor", typeof(Brush), typeof(Rating), new PropertyMetadata(Brushes.Blue));

        public Brush InactiveBorderColor
        {
            get { return (Brush)GetValue(InactiveBorderColorProperty); }
            set { SetValue(InactiveBorderColorProperty, value); }
        }

        #endregion //InactiveBorderColor

        #region InactiveFillColor

        public static readonly DependencyProperty InactiveFillColorProperty =
            DependencyProperty.Register("InactiveFillColor", typeof(Brush), typeof(Rating), new PropertyMetadata(Brushes.AliceBlue));

        public Brush InactiveFillColor
        {
            get { return (Brush)GetValue(InactiveFillColorProperty); }
            set { SetValue(InactiveFillColorProperty, value); }
        }

        #endregion //InactiveFillColor

        #region HoverBorderColor

        public static readonly DependencyProperty HoverBorderColorProperty =
            DependencyProperty.Register("HoverBorderColor", typeof(Brush), typeof(Rating), new PropertyMetadata(Brushes.Red));

        public Brush HoverBorderColor
        {
            get { return (Brush)GetValue(HoverBorderColorProperty); }
            set { SetValue(HoverBorderColorProperty, value); }
        }

        #endregion //HoverBorderColor

        #region HoverFillColor

        public static readonly DependencyProperty HoverFillColorProperty =
            DependencyProperty.Register("HoverFillColor", typeof(Brush), typeof(Rating), new PropertyMetadata(Brushes.Yellow));

        public Brush HoverFillColor
        {
            get { return (Brush)GetValue(HoverFillColorProperty); }
            set { SetValue(HoverFillColorProperty, value); }
        }

        #endregion //HoverFillColor

        #endregion //Brushes

        #region CustomPath

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty CustomPathProperty =
            DependencyProperty.Register("CustomPath", typeof(string), typeof(Rating), new PropertyMetadata(""));

        public string CustomPath
        {
            get { return (string)GetValue(CustomPathProperty); }
            set { SetValue(CustomPathProperty, value); }
        }

        #endregion //CustomPath

        #region FillDirection

        /// <summary>
        /// Defaults to Right. Left for a horizontal control, or Up for a vertical one, makes the
        /// mouse handler and the converter count positions from the other end.
        /// </summary>
        public static readonly DependencyProperty FillDirectionProperty =
            DependencyProperty.Register("FillDirection", typeof(RatingFillDirection), typeof(Rating),
                new PropertyMetadata(RatingFillDirection.Right, OnFillDirectionChanged));

        public RatingFillDirection FillDirection
        {
            get { return (RatingFillDirection)GetValue(FillDirectionProperty); }
            set { SetValue(FillDirectionProperty, value); }
        }

        /// <summary>
        /// Reuses the virtual rebuild method and passes the current count as both the old and the
        /// new value. Overrides of OnItemCountChanged therefore also run when the direction
        /// changes.
        /// </summary>
        private static void OnFillDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Rating rating = o as Rating;
            if (rating != null)
            {
                rating.OnItemCountChanged(rating.ItemCount, rating.ItemCount);
            }
        }

        #endregion //FillDirection

      
        #region IconHeight

        /// <summary>
        /// Defaults to 25. RatingItem has no matching height property.
        /// </summary>
        public static readonly DependencyProperty IconHeightProperty =
           DependencyProperty.Register("IconHeight", typeof(double), typeof(Rating), new PropertyMetadata(25d));

        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }
        #endregion //IconHeight

        #region IconPadding


        /// <summary>
        /// Defaults to 2, the same default as RatingItem.IconPadding.
        /// </summary>
        public static readonly DependencyProperty IconPaddingProperty =
          DependencyProperty.Register("IconPadding", typeof(double), typeof(Rating), new PropertyMetadata(2d));

        public double IconPadding
        {
            get { return (double)GetValue(IconPaddingProperty); }
            set { SetValue(IconPaddingProperty, value); }
        }

        #endregion //IconPadding

        #region IconStrokeThickness


        /// <summary>
        /// Defaults to 1, the same default as RatingItem.IconStrokeThickness.
        /// </summary>
        public static readonly DependencyProperty IconStrokeThicknessProperty =
          DependencyProperty.Register("IconStrokeThickness", typeof(double), typeof(Rating), new PropertyMetadata(1d));

        public double IconStrokeThickness
        {
            get { return (double)GetValue(IconStrokeThicknessProperty); }
            set { SetValue(IconStrokeThicknessProperty, value); }
        }

        #endregion //IconStrokeThickness

        #region ItemCount

        /// <summary>
        /// Defaults to 0, so a Rating holds no items until a count is set.
        /// </summary>
        public static readonly DependencyProperty ItemCountProperty =
            DependencyProperty.Register("ItemCount", typeof(int), typeof(Rating),
                new PropertyMetadata(0, OnItemCountChanged));

        public int ItemCount
        {
            get { return (int)GetValue(ItemCountProperty); }
            set { SetValue(ItemCountProperty, value); }
        }

        /// <summary>
        /// Discards every existing item and creates new ones numbered 1 through newValue. A count
        /// of zero or less leaves Items empty.
        /// </summary>
        protected virtual void OnItemCountChanged(int oldValue, int newValue)
        {
            Items.Clear();
            for (var i = 1; i <= newValue; i++)
            {
                // Numbering from 1 matters because the mouse handler and the converter both map an
                // index to a reversed position as ItemCount - (index - 1).
                Items.Add(new RatingItem(i));
            }
        }

        /// <summary>
        /// Static callback named in the property metadata. It forwards to the virtual overload so
        /// subclasses can react to count changes.
        /// </summary>
        private static void OnItemCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Rating rating = o as Rating;
            if (rating != null)
            {
                rating.OnItemCountChanged((int)e.OldValue, (int)e.NewValue);
            }
        }

        #endregion //ItemCount

        #region IconType

        /// <summary>
        /// Defaults to Star, matching RatingItem.IconType.
        /// </summary>
        public static readonly DependencyProperty IconTypeProperty =
           DependencyProperty.Register("IconType", typeof(RatingIconType), typeof(Rating), new PropertyMetadata(RatingIconType.Star));

        public RatingIconType IconType
        {
            get { return (RatingIconType)GetValue(IconTypeProperty); }
            set { SetValue(IconTypeProperty, value); }
        }

        #endregion //IconType

        #region LabelPosition

        /// <summary>
        /// Defaults to After. Labels appear only when ShowLabels is set, and that defaults to
        /// false.
        /// </summary>
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.Register("LabelPosition", typeof(RatingLabelPosition), typeof(Rating),
                new PropertyMetadata(RatingLabelPosition.After));

        public RatingLabelPosition LabelPosition
        {
            get { return (RatingLabelPosition)GetValue(LabelPositionProperty); }
            set { SetValue(LabelPositionProperty, value); }
        }
        #endregion //LabelPosition

        #region Precision

        /// <summary>
        /// Defaults to Full.
        /// </summary>
        public static readonly DependencyProperty PrecisionProperty =
            DependencyProperty.Register("Precision", typeof(RatingPrecision), typeof(Rating),
                new PropertyMetadata(RatingPrecision.Full));

        public RatingPrecision Precision
        {
            get { return (RatingPrecision)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        #endregion //Precision

        #region Orientation

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(RatingOrientation), typeof(Rating),
                new PropertyMetadata(RatingOrientation.Horizontal));

        public RatingOrientation Orientation
        {
            get { return (RatingOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion //Orientation

        #region ReadOnly

        /// <summary>
        /// Defaults to true, so clicking an item changes Value only after this is set to false.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("ReadOnly", typeof(bool), typeof(Rating),
                new PropertyMetadata(true));

        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }

        #endregion //ReadOnly

        #region ShowLabels

        public static readonly DependencyProperty ShowLabelsProperty =
            DependencyProperty.Register("ShowLabels", typeof(bool), typeof(Rating),
                new PropertyMetadata(false));

        public bool ShowLabels
        {
            get { return (bool)GetValue(ShowLabelsProperty); }
            set { SetValue(ShowLabelsProperty, value); }
        }

        #endregion //ShowLabels

        #region ShowValueTooltip

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowValueTooltipProperty =
            DependencyProperty.Register("ShowValueTooltip", typeof(bool), typeof(Rating),
                new PropertyMetadata(false));

        public bool ShowValueTooltip
        {
            get { return (bool)GetValue(ShowValueTooltipProperty); }
            set { SetValue(ShowValueTooltipProperty, value); }
        }

        #endregion //ShowValueTooltip

        #region Value

        /// <summary>
        /// Defaults to 0.0, which fills no item under either value type.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(Rating),
                new PropertyMetadata(0.0, OnRatingValueChanged));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Builds routed arguments carrying the old and new value and raises them on this control.
        /// Because the event bubbles, ancestors can handle it too. It fires whether Value changed
        /// through a click, a binding or code.
        /// </summary>
        protected virtual void OnRatingValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = Rating.RatingValueChangedEvent;
            RaiseEvent(args);
        }

        /// <summary>
        /// Static callback named in the metadata. It unboxes the doubles and forwards to the
        /// virtual overload.
        /// </summary>
        private static void OnRatingValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Rating rating = o as Rating;
            if (rating != null)
            {
                rating.OnRatingValueChanged((double)e.OldValue, (double)e.NewValue);
            }
        }
        #endregion //Value

        #region ValueType

        /// <summary>
        /// Defaults to Exact, so Value is a count of items. With 5 items, an Exact value of 3
        /// matches a fractional value of 0.6.
        /// </summary>
        public static readonly DependencyProperty ValueTypeProperty =
            DependencyProperty.Register("ValueType", typeof(RatingValueType), typeof(Rating),
                new PropertyMetadata(RatingValueType.Exact));

        public RatingValueType ValueType
        {
            get { return (RatingValueType)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }

        #endregion //ValueType

        #region Routed Events

        #region RatingValueChanged

        /// <summary>
        /// Registered with the Bubble strategy and a
        /// RoutedPropertyChangedEventHandler&lt;double&gt; handler type, matching the arguments
        /// built in OnRatingValueChanged.
        /// </summary>
        public static readonly RoutedEvent RatingValueChangedEvent =
        EventManager.RegisterRoutedEvent("RatingValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(Rating));

        /// <summary>
        /// Fires when the <see cref="Rating"/> value is changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> RatingValueChanged
        {
            // Handlers are stored through the routed-event system, not in a delegate field, so
            // they also receive instances of the event bubbled up from elements inside this
            // control.
            add
            {
                AddHandler(RatingValueChangedEvent, value);
            }
            remove
            {
                RemoveHandler(RatingValueChangedEvent, value);
            }
        }
        #endregion //RatingValueChanged

        #endregion
    }
}
