/*
 * Implements a WPF on/off switch whose template supplies a sliding label strip and a draggable
 * thumb, both placed by Canvas.Left. The checked and unchecked stops for each part are computed
 * from ActualWidth, ThumbWidth and BorderThickness and cached in fields. Size, border, thumb
 * width, side and template changes recompute the stops and jump both parts there without
 * animation. A click on the outer border, Space or Enter, or a thumb drag released past
 * ThumbElasticity percent flips IsChecked, whose change callback slides both parts to the new stop
 * with a storyboard and raises a bubbling routed event. OnApplyTemplate has to run before anything
 * moves, because positioning does nothing until the inner content part has been found.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Parts are looked up by these names in OnApplyTemplate; a missing outer border or thumb only
  /// leaves its mouse or drag handling unwired.
  /// </summary>
  [TemplatePart(Name = PART_Thumb, Type = typeof(Thumb))]
  [TemplatePart(Name = PART_ThumbContent, Type = typeof(Grid))]
  [TemplatePart(Name = PART_OuterBorder, Type = typeof(Border))]
  [TemplatePart(Name = PART_InnerContent, Type = typeof(Grid))]
  public class ToggleSwitch : Control
  {
    #region Template Parts Constants

    /// <summary>
    /// Names the control template must give its parts; the slide animation later targets the two
    /// content grids through their own Name values.
    /// </summary>
    private const string PART_OuterBorder = "PART_OuterBorder";
    private const string PART_InnerContent = "PART_InnerContent";
    private const string PART_ThumbContent = "PART_ThumbContent";
    private const string PART_Thumb = "PART_Thumb";

    #endregion //Template Parts Constants

    #region Private Members
    private Border _outerBorder;
    private Grid _innerContent;
    private Grid _thumbContent;
    private Thumb _thumbButton;
    /// <summary>
    /// BorderThickness is inherited from Control and has no change callback in this class, so this
    /// descriptor is used to observe its value and recompute the stops when it changes.
    /// </summary>
    private DependencyPropertyDescriptor _borderThicknessPropertyDescriptor;
    /// <summary>
    /// Canvas.Left stops for the label strip and the thumb in each state, filled by
    /// UpdateCheckedUncheckedPositions and used both to clamp drags and to place the parts at rest.
    /// </summary>
    private double _labelsCheckedLeft;
    private double _labelsUncheckedLeft;
    private double _thumbCheckedLeft;
    private double _thumbUncheckedLeft; 
    #endregion //Private Members

    #region Dependency Properties

    /// <summary>
    /// Defaults to false; every change, whether from a click, a key, a drag or code, goes through
    /// OnIsCheckedValueChanged.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register( "IsChecked", typeof( bool ), typeof( ToggleSwitch ),
      new PropertyMetadata( false, OnIsCheckedValueChanged ) );

    /// <summary>
    /// Chooses which side the checked state uses; with the default true, the checked stops are 0
    /// for the labels and BorderThickness.Right for the thumb, and the unchecked stops are
    /// negative.
    /// </summary>
    public static readonly DependencyProperty IsCheckedLeftProperty = DependencyProperty.Register( "IsCheckedLeft", typeof( bool ), typeof( ToggleSwitch ),
      new PropertyMetadata( true, OnIsCheckedLeftValueChanged ) );

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register( "CornerRadius", typeof( CornerRadius ), typeof( ToggleSwitch ),
      new PropertyMetadata( new CornerRadius( 0.0 ) ) );

    public static readonly DependencyProperty OuterMarginProperty = DependencyProperty.Register( "OuterMargin", typeof( Thickness ), typeof( ToggleSwitch ),
      new PropertyMetadata( new Thickness( 0 ) ) );

    public static readonly DependencyProperty InnerMarginProperty = DependencyProperty.Register( "InnerMargin", typeof( Thickness ), typeof( ToggleSwitch ),
      new PropertyMetadata( new Thickness( 0 ) ) );

    public static readonly DependencyProperty CheckedLabelProperty = DependencyProperty.Register( "CheckedLabel", typeof( string ), typeof( ToggleSwitch ),
      new PropertyMetadata( "" ) );

    public static readonly DependencyProperty CheckedToolTipProperty = DependencyProperty.Register( "CheckedToolTip", typeof( string ), typeof( ToggleSwitch ),
      new PropertyMetadata( "" ) );

    public static readonly DependencyProperty CheckedForegroundProperty = DependencyProperty.Register( "CheckedForeground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.Black ) );

    public static readonly DependencyProperty CheckedBackgroundProperty = DependencyProperty.Register( "CheckedBackground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.CornflowerBlue ) );

    public static readonly DependencyProperty UncheckedLabelProperty = DependencyProperty.Register( "UncheckedLabel", typeof( string ), typeof( ToggleSwitch ),
      new PropertyMetadata( "" ) );

    public static readonly DependencyProperty UncheckedToolTipProperty = DependencyProperty.Register( "UncheckedToolTip", typeof( string ), typeof( ToggleSwitch ),
      new PropertyMetadata( "" ) );

    public static readonly DependencyProperty UncheckedForegroundProperty = DependencyProperty.Register( "UncheckedForeground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.Black ) );

    public static readonly DependencyProperty UncheckedBackgroundProperty = DependencyProperty.Register( "UncheckedBackground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.DarkGray ) );

    /// <summary>
    /// Default 30; changing it recomputes the stops so the parts jump to the new resting positions.
    /// </summary>
    public static readonly DependencyProperty ThumbWidthProperty = DependencyProperty.Register( "ThumbWidth", typeof( double ), typeof( ToggleSwitch ),
      new PropertyMetadata( 30.0, OnThumbWidthValueChanged ) );

    /// <summary>
    /// Share of the drag travel, in percent, that a released drag must cover to flip IsChecked; the
    /// default of 50 means at least half the travel.
    /// </summary>
    public static readonly DependencyProperty ThumbElasticityProperty = DependencyProperty.Register( "ThumbElasticity", typeof( double ), typeof( ToggleSwitch ),
      new PropertyMetadata( 50.0 ) );

    public static readonly DependencyProperty ThumbLeftContentProperty = DependencyProperty.Register( "ThumbLeftContent", typeof( string ), typeof( ToggleSwitch ),
      new PropertyMetadata( "" ) );

    public static readonly DependencyProperty ThumbRightContentProperty = DependencyProperty.Register( "ThumbRightContent", typeof( string ), typeof( ToggleSwitch ),
      new PropertyMetadata( "" ) );

    public static readonly DependencyProperty ThumbForegroundProperty = DependencyProperty.Register( "ThumbForeground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.Black ) );

    public static readonly DependencyProperty ThumbBackgroundProperty = DependencyProperty.Register( "ThumbBackground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.LightGray ) );

    public static readonly DependencyProperty ThumbBorderBrushProperty = DependencyProperty.Register( "ThumbBorderBrush", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.Black ) );

    public static readonly DependencyProperty ThumbBorderThicknessProperty = DependencyProperty.Register( "ThumbBorderThickness", typeof( Thickness ), typeof( ToggleSwitch ),
      new PropertyMetadata( new Thickness( 1.0 ) ) );

    public static readonly DependencyProperty ThumbHoverBackgroundProperty = DependencyProperty.Register( "ThumbHoverBackground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.DarkGray ) );

    public static readonly DependencyProperty ThumbHoverBorderBrushProperty = DependencyProperty.Register( "ThumbHoverBorderBrush", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.Black ) );

    public static readonly DependencyProperty ThumbPressedBackgroundProperty = DependencyProperty.Register( "ThumbPressedBackground", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.Gray ) );

    public static readonly DependencyProperty ThumbPressedBorderBrushProperty = DependencyProperty.Register( "ThumbPressedBorderBrush", typeof( Brush ), typeof( ToggleSwitch ),
      new PropertyMetadata( Brushes.Black ) );

    #endregion //Dependency Properties

    #region Public Properties

    #region IsChecked
    public bool IsChecked
    {
      get
      {
        return (bool)GetValue( IsCheckedProperty );
      }
      set
      {
        SetValue( IsCheckedProperty, value );
      }
    }

    private static void OnIsCheckedValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var toggleSwitch = o as ToggleSwitch;
      if( toggleSwitch != null )
        toggleSwitch.OnIsCheckedValueChanged( (bool)e.OldValue, (bool)e.NewValue );
    }

    /// <summary>
    /// Slides the parts to the stop for the new state, then raises IsCheckedValueChanged with the
    /// old and new values.
    /// </summary>
    protected virtual void OnIsCheckedValueChanged(bool oldValue, bool newValue)
    {
      // Canvas.Left is set to the new stop before this returns, so handlers of the event see the
      // final layout while the 100 ms slide is still running.
      UpdateCanvasPosition(true);
      RoutedPropertyChangedEventArgs<bool> args = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      args.RoutedEvent = IsCheckedValueChangedEvent;
      RaiseEvent(args);
    } 
    #endregion

    #region IsCheckedLeft

    public bool IsCheckedLeft
    {
      get
      {
        return (bool)GetValue( IsCheckedLeftProperty );
      }
      set
      {
        SetValue( IsCheckedLeftProperty, value );
      }
    }

    private static void OnIsCheckedLeftValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var toggleSwitch = o as ToggleSwitch;
      if( toggleSwitch != null )
        toggleSwitch.OnIsCheckedLeftValueChanged( (bool)e.OldValue, (bool)e.NewValue );
    }

    /// <summary>
    /// Mirrors the layout when the checked side changes, then raises IsCheckedLeftValueChanged.
    /// </summary>
    protected virtual void OnIsCheckedLeftValueChanged(bool oldValue, bool newValue)
    {
      // Animation is skipped because flipping sides changes every stop, so the stops are
      // recomputed and the parts jump straight to them.
      UpdateCanvasPosition(false);
      RoutedPropertyChangedEventArgs<bool> args = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
      args.RoutedEvent = IsCheckedLeftValueChangedEvent;
      RaiseEvent(args);
    } 
    #endregion

    #region CornerRadius

    public CornerRadius CornerRadius
    {
      get
      {
        return (CornerRadius)GetValue( CornerRadiusProperty );
      }
      set
      {
        SetValue( CornerRadiusProperty, value );
      }
    }

    #endregion

    #region OuterMargin

    public Thickness OuterMargin
    {
      get
      {
        return (Thickness)GetValue( OuterMarginProperty );
      }
      set
      {
        SetValue( OuterMarginProperty, value );
      }
    }

    #endregion

    #region InnerMargin

    public Thickness InnerMargin
    {
      get
      {
        return (Thickness)GetValue( InnerMarginProperty );
      }
      set
      {
        SetValue( InnerMarginProperty, value );
      }
    }

    #endregion

    #region CheckedLabel

    public string CheckedLabel
    {
      get
      {
        return (string)GetValue( CheckedLabelProperty );
      }
      set
      {
        SetValue( CheckedLabelProperty, value );
      }
    }

    #endregion

    #region CheckedToolTip

    public string CheckedToolTip
    {
      get
      {
        return (string)GetValue( CheckedToolTipProperty );
      }
      set
      {
        SetValue( CheckedToolTipProperty, value );
      }
    }

    #endregion

    #region CheckedForeground

    public Brush CheckedForeground
    {
      get
      {
        return (Brush)GetValue( CheckedForegroundProperty );
      }
      set
      {
        SetValue( CheckedForegroundProperty, value );
      }
    }

    #endregion

    #region CheckedBackground

    public Brush CheckedBackground
    {
      get
      {
        return (Brush)GetValue( CheckedBackgroundProperty );
      }
      set
      {
        SetValue( CheckedBackgroundProperty, value );
      }
    }

    #endregion

    #region UncheckedLabel

    public string UncheckedLabel
    {
      get
      {
        return (string)GetValue( UncheckedLabelProperty );
      }
      set
      {
        SetValue( UncheckedLabelProperty, value );
      }
    }

    #endregion

    #region UncheckedToolTip

    public string UncheckedToolTip
    {
      get
      {
        return (string)GetValue( UncheckedToolTipProperty );
      }
      set
      {
        SetValue( UncheckedToolTipProperty, value );
      }
    }

    #endregion

    #region UncheckedForeground

    public Brush UncheckedForeground
    {
      get
      {
        return (Brush)GetValue( UncheckedForegroundProperty );
      }
      set
      {
        SetValue( UncheckedForegroundProperty, value );
      }
    }

    #endregion

    #region UncheckedBackground

    public Brush UncheckedBackground
    {
      get
      {
        return (Brush)GetValue( UncheckedBackgroundProperty );
      }
      set
      {
        SetValue( UncheckedBackgroundProperty, value );
      }
    }

    #endregion

    #region ThumbWidth

    public double ThumbWidth
    {
      get
      {
        return (double)GetValue( ThumbWidthProperty );
      }
      set
      {
        SetValue( ThumbWidthProperty, value );
      }
    }

    private static void OnThumbWidthValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var toggleSwitch = o as ToggleSwitch;
      if( toggleSwitch != null )
        toggleSwitch.OnThumbWidthValueChanged( (double)e.OldValue, (double)e.NewValue );
    }

    /// <summary>
    /// Only re-lays out without animation; the old and new widths are not otherwise used.
    /// </summary>
    private void OnThumbWidthValueChanged(double oldValue, double newValue)
    {
      UpdateCanvasPosition(false);
    } 
    #endregion

    #region ThumbElasticity

    public double ThumbElasticity
    {
      get
      {
        return (double)GetValue( ThumbElasticityProperty );
      }
      set
      {
        SetValue( ThumbElasticityProperty, value );
      }
    }

    #endregion

    #region ThumbLeftContent

    public string ThumbLeftContent
    {
      get
      {
        return (string)GetValue( ThumbLeftContentProperty );
      }
      set
      {
        SetValue( ThumbLeftContentProperty, value );
      }
    }

    #endregion

    #region ThumbRightContent

    public string ThumbRightContent
    {
      get
      {
        return (string)GetValue( ThumbRightContentProperty );
      }
      set
      {
        SetValue( ThumbRightContentProperty, value );
      }
    }

    #endregion

    #region ThumbForeground

    public Brush ThumbForeground
    {
      get
      {
        return (Brush)GetValue( ThumbForegroundProperty );
      }
      set
      {
        SetValue( ThumbForegroundProperty, value );
      }
    }

    #endregion

    #region ThumbBackground

    public Brush ThumbBackground
    {
      get
      {
        return (Brush)GetValue( ThumbBackgroundProperty );
      }
      set
      {
        SetValue( ThumbBackgroundProperty, value );
      }
    }

    #endregion

    #region ThumbBorderBrush

    public Brush ThumbBorderBrush
    {
      get
      {
        return (Brush)GetValue( ThumbBorderBrushProperty );
      }
      set
      {
        SetValue( ThumbBorderBrushProperty, value );
      }
    }

    #endregion

    #region ThumbBorderThickness

    public Thickness ThumbBorderThickness
    {
      get
      {
        return (Thickness)GetValue( ThumbBorderThicknessProperty );
      }
      set
      {
        SetValue( ThumbBorderThicknessProperty, value );
      }
    }

    #endregion

    #region ThumbHoverBackground

    public Brush ThumbHoverBackground
    {
      get
      {
        return (Brush)GetValue( ThumbHoverBackgroundProperty );
      }
      set
      {
        SetValue( ThumbHoverBackgroundProperty, value );
      }
    }

    #endregion

    #region ThumbHoverBorderBrush

    public Brush ThumbHoverBorderBrush
    {
      get
      {
        return (Brush)GetValue( ThumbHoverBorderBrushProperty );
      }
      set
      {
        SetValue( ThumbHoverBorderBrushProperty, value );
      }
    }

    #endregion

    #region ThumbPressedBackground

    public Brush ThumbPressedBackground
    {
      get
      {
        return (Brush)GetValue( ThumbPressedBackgroundProperty );
      }
      set
      {
        SetValue( ThumbPressedBackgroundProperty, value );
      }
    }

    #endregion

    #region ThumbPressedBorderBrush

    public Brush ThumbPressedBorderBrush
    {
      get
      {
        return (Brush)GetValue( ThumbPressedBorderBrushProperty );
      }
      set
      {
        SetValue( ThumbPressedBorderBrushProperty, value );
      }
    }

    #endregion

    #endregion //Public Properties

    #region Events
    public static readonly RoutedEvent IsCheckedValueChangedEvent = EventManager.RegisterRoutedEvent(
      "IsCheckedValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<bool>),
      typeof(ToggleSwitch) );

    public event RoutedPropertyChangedEventHandler<bool> IsCheckedValueChanged
    {
      add { AddHandler( IsCheckedValueChangedEvent, value ); }
      remove { RemoveHandler( IsCheckedValueChangedEvent, value ); }
    }

    //IsCheckedLeftValueChanged
    public static readonly RoutedEvent IsCheckedLeftValueChangedEvent = EventManager.RegisterRoutedEvent(
      "IsCheckedLeftValueChanged", RoutingStrategy.Bubble, typeof( RoutedPropertyChangedEventHandler<bool> ),
      typeof( ToggleSwitch ) );

    public event RoutedPropertyChangedEventHandler<bool> IsCheckedLeftValueChanged
    {
      add { AddHandler( IsCheckedLeftValueChangedEvent, value ); }
      remove { RemoveHandler( IsCheckedLeftValueChangedEvent, value ); }
    }

    #endregion //Events

    static ToggleSwitch()
    {
      // Makes the control pick up the theme style keyed on ToggleSwitch rather than the plain
      // Control style.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ToggleSwitch ), new FrameworkPropertyMetadata( typeof( ToggleSwitch ) ) );
    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public ToggleSwitch()
      : base()
    {
      // Key handling lives on the control itself, so Space and Enter only work while it has
      // keyboard focus.
      this.KeyUp += new KeyEventHandler(ToggleSwitch_KeyUp);
      _borderThicknessPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ToggleSwitch.BorderThicknessProperty, typeof(ToggleSwitch));
      // Subscribes to BorderThickness changes for this instance; the matching removal happens in
      // ToggleSwitch_Unloaded.
      _borderThicknessPropertyDescriptor.AddValueChanged(this, new EventHandler(OnBorderThicknessChanged));
      this.Unloaded += new RoutedEventHandler(ToggleSwitch_Unloaded);
    }

    #region Base Class Overrides
    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal
    ///     processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />.
    ///     In simplest terms, this means the method is called just before a UI element
    ///     displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // SizeChanged is attached here rather than in the constructor, so resizes only reposition
      // parts once a template has been applied.
      this.SizeChanged += new SizeChangedEventHandler(ToggleSwitch_SizeChanged);

      //Outer Border Events
      _outerBorder = GetTemplateChild( PART_OuterBorder ) as Border;
      if( _outerBorder != null )
      {
        _outerBorder.MouseLeftButtonUp += new MouseButtonEventHandler(OuterBorder_MouseLeftButtonUp);
      }

      //THUMB DEFINITION
      _thumbButton = GetTemplateChild( PART_Thumb ) as Thumb;
      if( _thumbButton != null )
      {
        //Events
        _thumbButton.DragDelta += new DragDeltaEventHandler(ThumbButton_DragDelta);
        _thumbButton.DragCompleted += new DragCompletedEventHandler(ThumbButton_DragCompleted);
      }

      _innerContent = GetTemplateChild( PART_InnerContent ) as Grid;
      _thumbContent = GetTemplateChild( PART_ThumbContent ) as Grid;

      // Computes the stops for the current size and places both parts at rest for the current
      // IsChecked value.
      UpdateCanvasPosition(false);
    }

    private void OnBorderThicknessChanged(object sender, EventArgs e)
    {
      UpdateCanvasPosition(false);
    }

    /// <summary>
    /// Detaches the BorderThickness listener; a new EventHandler built on the same method and
    /// target compares equal to the one added in the constructor, so RemoveValueChanged finds it.
    /// </summary>
    private void ToggleSwitch_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_borderThicknessPropertyDescriptor != null)
        _borderThicknessPropertyDescriptor.RemoveValueChanged(this, new EventHandler(OnBorderThicknessChanged));
    }

    private void ToggleSwitch_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      UpdateCanvasPosition(false);
    }

    private void OuterBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Toggling here runs the animated change path; Focus then moves keyboard focus to the switch
      // so Space and Enter reach ToggleSwitch_KeyUp afterward.
      IsChecked = !IsChecked;
      Focus();
    }

    private void ToggleSwitch_KeyUp(object sender, KeyEventArgs e)
    {
      // Acts on key release, so holding the key down does not toggle repeatedly; other keys are
      // ignored.
      if (e.Key == Key.Space || e.Key == Key.Enter)
      {
        IsChecked = !IsChecked;
      }
    }

    #endregion //BaseClassOverrides

    /// <summary>
    /// Decides on release whether a drag flips the switch or snaps back. The sign of the total
    /// horizontal change is dropped, so only the distance dragged counts, not its direction.
    /// </summary>
    private void ThumbButton_DragCompleted(object sender, DragCompletedEventArgs e)
    {
      double change = Math.Abs(e.HorizontalChange);
      // Travel is the width left after removing ThumbWidth and both border sides, e.g. ActualWidth
      // 100, ThumbWidth 30 and borders of 1 give 68.
      double totalWidth = this.ActualWidth - ThumbWidth;
      double totalWidthWithoutBorder = totalWidth - this.BorderThickness.Left - this.BorderThickness.Right;
      double totalChange = change;

      // A press and release with no horizontal movement leaves everything as it is and does not
      // toggle.
      if (totalChange <= 0)
        return;

      // Caps the distance at the full travel so the percentage never exceeds 100.
      if (totalChange > totalWidthWithoutBorder)
        totalChange = totalWidthWithoutBorder;

      // Example with travel 68: a 40 pixel drag gives about 58.8 percent and toggles at the
      // default elasticity of 50; a 20 pixel drag gives about 29.4 percent and snaps back. If the
      // travel is 0, the capped change is 0 too, 0/0 is NaN, and the comparison below is false, so
      // it snaps back.
      double changePercent = (totalChange / totalWidthWithoutBorder * 100);

      if (changePercent >= this.ThumbElasticity)
      {
        // Flipping IsChecked triggers the animated slide from where the drag left the parts to the
        // new stop.
        IsChecked = !IsChecked;
      }
      else
      {
        // IsChecked is unchanged, so this slides the parts from their dragged position back to the
        // stop for the current state.
        UpdateCanvasPosition(true);
      }
    }

    /// <summary>
    /// Moves both parts by the drag delta while keeping each one between its checked and unchecked
    /// stops.
    /// </summary>
    private void ThumbButton_DragDelta(object sender, DragDeltaEventArgs e)
    {
      double labelsLeftPosition = 0.0;
      double thumbLeftPosition = 0.0;
      double change = e.HorizontalChange;

      if( _thumbContent != null )
      {
        // Canvas.Left keeps the accumulated drag offset, so each delta is added to the current
        // position rather than to a stop.
        thumbLeftPosition = Canvas.GetLeft( _thumbContent ) + change;

        // With IsCheckedLeft the checked stop is the larger value and the unchecked stop the more
        // negative one, so the position is clamped to the range from unchecked to checked.
        if( IsCheckedLeft )
        {
          if( thumbLeftPosition > _thumbCheckedLeft )
            thumbLeftPosition = _thumbCheckedLeft;

          if( thumbLeftPosition < _thumbUncheckedLeft )
            thumbLeftPosition = _thumbUncheckedLeft;
        }
        else
        {
          // Mirrored layout: here the unchecked stop is the larger value, so the clamp bounds
          // swap.
          if( thumbLeftPosition > _thumbUncheckedLeft )
            thumbLeftPosition = _thumbUncheckedLeft;

          if( thumbLeftPosition < _thumbCheckedLeft )
            thumbLeftPosition = _thumbCheckedLeft;
        }

        // Setting Canvas.Left only when the value differs avoids layout work for deltas that the
        // clamp has cancelled at a stop.
        if( Canvas.GetLeft( _thumbContent ) != thumbLeftPosition )
          Canvas.SetLeft( _thumbContent, thumbLeftPosition );
      }

      if( _innerContent != null )
      {
        labelsLeftPosition = Canvas.GetLeft( _innerContent ) + change;

        if( IsCheckedLeft )
        {
          if( labelsLeftPosition > _labelsCheckedLeft )
            labelsLeftPosition = _labelsCheckedLeft;

          if( labelsLeftPosition < _labelsUncheckedLeft )
            labelsLeftPosition = _labelsUncheckedLeft;
        }
        else
        {
          if( labelsLeftPosition > _labelsUncheckedLeft )
            labelsLeftPosition = _labelsUncheckedLeft;

          if( labelsLeftPosition < _labelsCheckedLeft )
            labelsLeftPosition = _labelsCheckedLeft;
        }

        if( Canvas.GetLeft( _innerContent ) != labelsLeftPosition )
          Canvas.SetLeft( _innerContent, labelsLeftPosition );
      }
    }

    /// <summary>
    /// Recomputes the four cached stops from the current size, thumb width and border; the stops of
    /// the side not listed below stay at 0.
    /// </summary>
    private void UpdateCheckedUncheckedPositions()
    {
      // Reads ThumbWidth as a percentage of ActualWidth, e.g. ActualWidth 100 and ThumbWidth 30
      // give a thumb of 30 pixels.
      double thumbWidth = this.ActualWidth * (this.ThumbWidth / 100);

      _labelsCheckedLeft = 0;
      _labelsUncheckedLeft = 0;
      _thumbCheckedLeft = 0;
      _thumbUncheckedLeft = 0;

      if( IsCheckedLeft )
      {
        // Labels shift left by the width minus thumb and both border sides; with 100, 30 and
        // borders of 1 this is -68, while the checked label stop stays 0.
        _labelsUncheckedLeft = 0 - (this.ActualWidth - thumbWidth - this.BorderThickness.Left - this.BorderThickness.Right);
        // With the same numbers the unchecked thumb stop is -69 and the checked thumb stop is 1.
        _thumbUncheckedLeft = 0 - (this.ActualWidth - thumbWidth - this.BorderThickness.Left);
        _thumbCheckedLeft = 0 + this.BorderThickness.Right;
      }
      else
      {
        // Mirrored layout: the checked stops take the negative values (-68 for the labels and -69
        // for the thumb in the example) and the unchecked ones take 0 and BorderThickness.Right.
        _labelsCheckedLeft = 0 - (this.ActualWidth - thumbWidth - this.BorderThickness.Left - this.BorderThickness.Right);

        _thumbCheckedLeft = 0 - (this.ActualWidth - thumbWidth - this.BorderThickness.Left);
        _thumbUncheckedLeft = 0 + this.BorderThickness.Right;
      }
    }

    /// <summary>
    /// Places both parts at the stop for IsChecked. Without animation it first recomputes the
    /// stops; with animation it reuses the cached stops and adds a slide. Nothing happens before
    /// the inner content part is known.
    /// </summary>
    private void UpdateCanvasPosition(bool pAnimate)
    {
      if( _innerContent != null )
      {
        if( pAnimate == false )
        {
          UpdateCheckedUncheckedPositions();
        }
        else
        {
          // Animates only when the labels are not already at the target stop, so a change that
          // leaves them in place gives no slide.
          if( (IsChecked && _labelsCheckedLeft != Canvas.GetLeft( _innerContent )) || (!IsChecked && _labelsUncheckedLeft != Canvas.GetLeft( _innerContent )) )
          {
            // A fresh NameScope on each run lets the part names be registered again without
            // clashing with names from an earlier run, and lets the storyboard resolve its target
            // names against this control.
            NameScope.SetNameScope( this, new NameScope() );
            RegisterName( _innerContent.Name, _innerContent );
            RegisterName( _thumbContent.Name, _thumbContent );

            //Labels Animation
            DoubleAnimation labelsA = new DoubleAnimation();
            // Each part is moved to its final Canvas.Left right after Begin, and its
            // RenderTransform.X starts at an offset that puts it back where it was, then runs to 0
            // over 100 ms, so the part appears to slide.
            labelsA.Duration = new Duration( TimeSpan.FromMilliseconds( 100 ) );
            labelsA.To = 0;

            if (IsCheckedLeft)
            {
              if (IsChecked)
              {
                // The target checked label stop here is 0, so the starting offset is just the
                // current left; e.g. dragged to -30 gives From -30.
                labelsA.From = Canvas.GetLeft(_innerContent);
              }
              else
              {
                // Current left minus the negative unchecked stop; e.g. current -30 and stop -68
                // give From 38, and -68 + 38 puts the strip at -30 when the slide starts.
                labelsA.From = Math.Abs( _labelsUncheckedLeft ) + Canvas.GetLeft( _innerContent );
              }
            }
            else
            {
              if (!IsChecked)
              {
                labelsA.From = Canvas.GetLeft(_innerContent);
              }
              else
              {
                labelsA.From = Math.Abs( _labelsCheckedLeft ) + Canvas.GetLeft( _innerContent );
              }
            }

            Storyboard.SetTargetName( labelsA, _innerContent.Name );
            // The path only resolves if the template gives each grid a RenderTransform that has an
            // X property, such as a TranslateTransform.
            Storyboard.SetTargetProperty( labelsA, new PropertyPath( "RenderTransform.X" ) );

            //Thumb Animation
            DoubleAnimation thumbA = new DoubleAnimation();
            thumbA.Duration = new Duration( TimeSpan.FromMilliseconds( 100 ) );
            thumbA.To = 0;

            if( IsCheckedLeft )
            {
              if( IsChecked )
              {
                thumbA.From = Canvas.GetLeft( _thumbContent );
              }
              else
              {
                thumbA.From = Math.Abs( _thumbUncheckedLeft ) + Canvas.GetLeft( _thumbContent );
              }
            }
            else
            {
              if( !IsChecked )
              {
                thumbA.From = Canvas.GetLeft( _thumbContent );
              }
              else
              {
                thumbA.From = Math.Abs( _thumbCheckedLeft ) + Canvas.GetLeft( _thumbContent );
              }
            }

            Storyboard.SetTargetName( thumbA, _thumbContent.Name );
            Storyboard.SetTargetProperty( thumbA, new PropertyPath( "RenderTransform.X" ) );

            //Story Board definition
            Storyboard sb = new Storyboard();
            sb.Children.Add( labelsA );
            sb.Children.Add( thumbA );

            // Starting with this control as the container makes the target names resolve in the
            // NameScope set above.
            sb.Begin( this );
          }
        }

        // Runs for both the animated and the immediate path, so Canvas.Left always ends at the
        // stop for the current IsChecked value.
        if( IsChecked )
        {
          Canvas.SetLeft( _innerContent, _labelsCheckedLeft );
          Canvas.SetLeft( _thumbContent, _thumbCheckedLeft );
        }
        else
        {
          Canvas.SetLeft( _innerContent, _labelsUncheckedLeft );
          Canvas.SetLeft( _thumbContent, _thumbUncheckedLeft );
        }
      }
    }

  }

}
