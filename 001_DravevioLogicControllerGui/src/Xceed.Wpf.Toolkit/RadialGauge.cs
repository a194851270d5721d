/*
 * Draws a circular gauge as a WPF control. A scale from Minimum to Maximum is mapped onto an arc
 * that starts at StartAngle, spans GetTotalDegrees and runs in SweepDirection, and the control
 * builds background and border pies, tick marks with labels, and markers along it. It also turns a
 * pointer to the current value. OnApplyTemplate caches the four named template parts, and each
 * Update method rebuilds the children of one part (or sets the pointer angle), returning early
 * while that part is missing. Property callbacks, the Loaded event and MeasureOverride decide
 * which Update methods run. Value is clamped to the range by coercion, and each change animates
 * ActualValue toward it; ActualValue is what drives the pointer.
 */
namespace Xceed.Wpf.Toolkit
{
  using System.Collections.ObjectModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using System.Windows.Media.Animation;
  using System.Collections.Specialized;
  using System.Linq;
  using System;

  /// <summary>
  /// The template must supply elements with these names and types. OnApplyTemplate looks them up
  /// with FindName and an "as" cast, so a part that is absent or of another type stays null and the
  /// matching Update method does nothing.
  /// </summary>
  [System.Windows.TemplatePart(Name="PART_Pointer", Type=typeof(Xceed.Wpf.Toolkit.Pointer))]
  [System.Windows.TemplatePart(Name="PART_TickGrid", Type=typeof(System.Windows.Controls.Grid))]
  [System.Windows.TemplatePart(Name="PART_PortionsGrid", Type=typeof(System.Windows.Controls.Grid))]
  [System.Windows.TemplatePart(Name="PART_MarkersGrid", Type=typeof(System.Windows.Controls.Grid))]
  public class RadialGauge : System.Windows.Controls.Control
  {
    #region Public Properties -

    #region Background
    /// <summary>
    /// The background image, its offsets, Fill and IsFullCircleBackground have no change callbacks,
    /// so setting them rebuilds nothing in this class.
    /// </summary>
    public System.Windows.Media.ImageSource BackgroundImage { get { return (System.Windows.Media.ImageSource)GetValue(BackgroundImageProperty); } set { SetValue(BackgroundImageProperty, value); } }
    public double BackgroundImageOffsetX { get { return (double)GetValue(BackgroundImageOffsetXProperty); } set { SetValue(BackgroundImageOffsetXProperty, value); } }
    public double BackgroundImageOffsetY { get { return (double)GetValue(BackgroundImageOffsetYProperty); } set { SetValue(BackgroundImageOffsetYProperty, value); } }
    /// <summary>
    /// Each static callback casts the sender to RadialGauge and forwards the event args to the
    /// protected virtual instance method of the same name, so derived classes can react by
    /// overriding that method.
    /// </summary>
    private static void BGPortionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).BGPortionsChanged(e); }
    /// <summary>
    /// Each GaugePortion's PortionSize is read as a percentage of the arc span. UpdatePortions lays
    /// the portions end to end from StartAngle in collection order and does not scale them to make
    /// the sizes add up to 100.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<GaugePortion> BGPortions{ get { return (System.Collections.ObjectModel.ObservableCollection<GaugePortion>)GetValue(BGPortionsProperty); } set { SetValue(BGPortionsProperty, value); } }
    private static void BorderPortionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).BorderPortionsChanged(e); }
    /// <summary>
    /// Border portions are laid out from StartAngle independently of the background portions and
    /// are drawn as outlined arcs on top of them.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<BorderGaugePortion> BorderPortions{ get { return (System.Collections.ObjectModel.ObservableCollection<BorderGaugePortion>)GetValue(BorderPortionsProperty); } set { SetValue(BorderPortionsProperty, value); } }
    public System.Windows.Media.Brush Fill { get { return (System.Windows.Media.Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
    public bool IsFullCircleBackground { get { return (bool)GetValue(IsFullCircleBackgroundProperty); } set { SetValue(IsFullCircleBackgroundProperty, value); } }
    #endregion // Background

    #region Pointer
    private static void OnActualValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnActualValueChanged(e); }
    public bool IsPointerCapVisible { get { return (bool)GetValue(IsPointerCapVisibleProperty); } set { SetValue(IsPointerCapVisibleProperty, value); } }
    public bool IsPointerVisible { get { return (bool)GetValue(IsPointerVisibleProperty); } set { SetValue(IsPointerVisibleProperty, value); } }
    public double PointerOffset { get { return (double)GetValue(PointerOffsetProperty); } set { SetValue(PointerOffsetProperty, value); } }
    public System.Windows.DataTemplate PointerTemplate { get { return (System.Windows.DataTemplate)GetValue(PointerTemplateProperty); } set { SetValue(PointerTemplateProperty, value); } }
    public System.Windows.DataTemplate PointerTooltipTemplate { get { return (System.Windows.DataTemplate)GetValue(PointerTooltipTemplateProperty); } set { SetValue(PointerTooltipTemplateProperty, value); } }
    #endregion // Pointer

    #region Value
    /// <summary>
    /// The animated value the pointer shows. It trails Value while an animation runs and can only
    /// be set from inside the class, either by StartValueAnimation or by the animation clock.
    /// </summary>
    public double ActualValue{ get { return (double)GetValue(ActualValueProperty); } private set { SetValue(ActualValueProperty, value); } }
    /// <summary>
    /// Clamps the incoming value with Max first and Min second. With Minimum 0 and Maximum 100, 130
    /// becomes 100 and -5 becomes 0. If Minimum exceeds Maximum, the result is always Maximum: with
    /// 50 and 20, a value of 30 gives Max(50,30)=50 and then Min(20,50)=20.
    /// </summary>
    private static object OnCoerceValue(DependencyObject d, object basevalue) { RadialGauge r = d as RadialGauge; if (r == null) return basevalue; double val = Math.Max(r.Minimum, (double)basevalue); return Math.Min(r.Maximum, val); }
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnValueChanged(e); }
    /// <summary>
    /// The target value, kept inside [Minimum, Maximum] by OnCoerceValue. Each change of the
    /// coerced value starts a new animation of ActualValue.
    /// </summary>
    public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
    /// <summary>
    /// Chooses the easing that CreateValueAnimation applies. Any enum value that method does not
    /// list makes the pointer jump straight to Value.
    /// </summary>
    public ValueAnimationType ValueAnimation { get { return (ValueAnimationType)this.GetValue(ValueAnimationProperty); } set { this.SetValue(ValueAnimationProperty, value); } }
    #endregion // Value

    #region Ticks
    public bool IsTickLabelRotated { get { return (bool)GetValue(IsTickLabelRotatedProperty); } set { SetValue(IsTickLabelRotatedProperty, value); } }
    private static void OnIsTickLabelRotatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnIsTickLabelRotatedChanged(e); }
    public bool IsTickLabelVisible { get { return (bool)GetValue(IsTickLabelVisibleProperty); } set { SetValue(IsTickLabelVisibleProperty, value); } }
    private static void OnIsTickLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnIsTickLabelVisibleChanged(e); }
    public bool IsTickMarkVisible { get { return (bool)GetValue(IsTickMarkVisibleProperty); } set { SetValue(IsTickMarkVisibleProperty, value); } }
    private static void OnIsTickMarkVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnIsTickMarkVisibleChanged(e); }
    /// <summary>
    /// The number of major intervals, not of major ticks. UpdateTicks draws MajorTickCount + 1
    /// major ticks, so the default of 10 gives 11 ticks, one at each end of the arc.
    /// </summary>
    public int MajorTickCount { get { return (int)GetValue(MajorTickCountProperty); } set { SetValue(MajorTickCountProperty, value); } }
    private static void OnMajorTickTCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMajorTickTCountChanged(e); }
    /// <summary>
    /// A comma-separated list of labels for the major ticks in order. When it is non-empty, it
    /// replaces the numeric labels entirely.
    /// </summary>
    public string MajorTickCustomLabels { get { return (string)GetValue(MajorTickCustomLabelsProperty); } set { SetValue(MajorTickCustomLabelsProperty, value); } }
    private static void OnMajorTickCustomLabelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMajorTickCustomLabelsChanged(e); }
    public System.Windows.DataTemplate MajorTickLabelTemplate { get { return (System.Windows.DataTemplate)GetValue(MajorTickLabelTemplateProperty); } set { SetValue(MajorTickLabelTemplateProperty, value); } }
    private static void OnMajorTickLabelTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMajorTickLabelTemplateChanged(e); }
    public double MajorTickLabelOffset { get { return (double)GetValue(MajorTickLabelOffsetProperty); } set { SetValue(MajorTickLabelOffsetProperty, value); } }
    private static void OnMajorTickLabelOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMajorTickLabelOffsetChanged(e); }
    public System.Windows.DataTemplate MajorTickMarkTemplate { get { return (System.Windows.DataTemplate)GetValue(MajorTickMarkTemplateProperty); } set { SetValue(MajorTickMarkTemplateProperty, value); } }
    private static void OnMajorTickMarkTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMajorTickMarkTemplateChanged(e); }
    /// <summary>
    /// Each major interval is split into MiddleTickCount sub-intervals, which gives MiddleTickCount
    /// - 1 middle ticks per interval. With the default of 2, one middle tick sits halfway between
    /// two major ticks.
    /// </summary>
    public int MiddleTickCount { get { return (int)GetValue(MiddleTickCountProperty); } set { SetValue(MiddleTickCountProperty, value); } }
    private static void OnMiddleTickCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMiddleTickCountChanged(e); }
    public System.Windows.DataTemplate MiddleTickMarkTemplate { get { return (System.Windows.DataTemplate)GetValue(MiddleTickMarkTemplateProperty); } set { SetValue(MiddleTickMarkTemplateProperty, value); } }
    private static void OnMiddleTickMarkTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMiddleTickMarkTemplateChanged(e); }
    /// <summary>
    /// Each middle sub-interval is split into MinorTickCount parts, which gives MinorTickCount - 1
    /// minor ticks per part. A value of 1 draws no minor ticks.
    /// </summary>
    public int MinorTickCount { get { return (int)GetValue(MinorTickCountProperty); } set { SetValue(MinorTickCountProperty, value); } }
    private static void OnMinorTickCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMinorTickCountChanged(e); }
    public System.Windows.DataTemplate MinorTickMarkTemplate { get { return (System.Windows.DataTemplate)GetValue(MinorTickMarkTemplateProperty); } set { SetValue(MinorTickMarkTemplateProperty, value); } }
    private static void OnMinorTickMarkTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMinorTickMarkTemplateChanged(e); }
    #endregion // Ticks

    #region Markers
    /// <summary>
    /// Added to the radius GetPosition uses for markers, so a negative value pulls markers toward
    /// the center.
    /// </summary>
    public double MarkerOffset { get { return (double)GetValue(MarkerOffsetProperty); } set { SetValue(MarkerOffsetProperty, value); } }
    private static void OnMarkerOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMarkerOffsetChanged(e); }
    /// <summary>
    /// The Marker objects are added to the markers grid themselves. A Marker can therefore have
    /// only one visual parent, and one instance cannot be shown by two gauges at once.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<Marker> Markers{ get { return (System.Collections.ObjectModel.ObservableCollection<Marker>)GetValue(MarkersProperty); } set { SetValue(MarkersProperty, value); } }
    private static void OnMarkersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMarkersChanged(e); }
    public System.Windows.DataTemplate MarkersTemplate { get { return (System.Windows.DataTemplate)GetValue(MarkersTemplateProperty); } set { SetValue(MarkersTemplateProperty, value); } }
    private static void OnMarkersTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMarkersTemplateChanged(e); }
    #endregion // Markers

    #region Range(Minimum, Maximum)
    /// <summary>
    /// Changing either end of the range re-coerces Value and rebuilds the ticks, the pointer and
    /// the markers.
    /// </summary>
    public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
    private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMinimumChanged(e); }
    public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
    private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnMaximumChanged(e); }
    #endregion // Range

    #region Numeric Indicator
    /// <summary>
    /// The numeric-indicator properties have no callbacks. IsNumericIndicatorVisible and
    /// NumericIndicatorTemplate are registered without metadata, so they default to false and null.
    /// </summary>
    public bool IsNumericIndicatorVisible { get { return (bool)GetValue(IsNumericIndicatorVisibleProperty); } set { SetValue(IsNumericIndicatorVisibleProperty, value); } }
    public double NumericIndicatorOffsetX { get { return (double)GetValue(NumericIndicatorOffsetXProperty); } set { SetValue(NumericIndicatorOffsetXProperty, value); } }
    public double NumericIndicatorOffsetY { get { return (double)GetValue(NumericIndicatorOffsetYProperty); } set { SetValue(NumericIndicatorOffsetYProperty, value); } }
    public System.Windows.DataTemplate NumericIndicatorTemplate { get { return (System.Windows.DataTemplate)GetValue(NumericIndicatorTemplateProperty); } set { SetValue(NumericIndicatorTemplateProperty, value); } }
    #endregion // Numeric Indicator

    #region PointerCapStyle
    public System.Windows.Style PointerCapStyle { get { return (Style)GetValue(PointerCapStyleProperty); } set { SetValue(PointerCapStyleProperty, value); } }
    #endregion // PointerCapStyle

    #region Circular Paths (StartAngle, EndAngle, SweepDirection)
    /// <summary>
    /// Any change to either angle or to SweepDirection changes GetTotalDegrees, so all four Update
    /// methods run.
    /// </summary>
    private static void OnEndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnEndAngleChanged(e); }
    public double EndAngle { get { return (double)GetValue(EndAngleProperty); } set { SetValue(EndAngleProperty, value); } }
    private static void OnStartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnStartAngleChanged(e); }
    public double StartAngle { get { return (double)GetValue(StartAngleProperty); } set { SetValue(StartAngleProperty, value); } }
    /// <summary>
    /// StrokeThickness shrinks the radius in GetPosition and UpdatePointer, and it is added to each
    /// pie's margin. Stroke has no callback.
    /// </summary>
    public System.Windows.Media.Brush Stroke { get { return (System.Windows.Media.Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
    private static void OnStrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnStrokeThicknessChanged(e); }
    public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
    private static void OnSweepDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnSweepDirectionChanged(e); }
    /// <summary>
    /// Clockwise makes angles grow from StartAngle; counterclockwise makes them shrink. Every
    /// layout method turns this into a sign of +1 or -1.
    /// </summary>
    public System.Windows.Media.SweepDirection SweepDirection { get { return (System.Windows.Media.SweepDirection)GetValue(SweepDirectionProperty); } set { SetValue(SweepDirectionProperty, value); } }
    private static void OnTickMarkOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { ((RadialGauge)d).OnTickMarkOffsetChanged(e); }
    /// <summary>
    /// Added to the radius at which tick marks are placed; tick labels use MajorTickLabelOffset
    /// instead.
    /// </summary>
    public double TickMarkOffset { get { return (double)GetValue(TickMarkOffsetProperty); } set { SetValue(TickMarkOffsetProperty, value); } }
    #endregion // Circular Paths
    #endregion // Public Properties

    #region Dependency Properties -

    #region Background
    //.............. DependencyProperty: BackgroundImageOffsetX ........
    public static readonly DependencyProperty BackgroundImageOffsetXProperty = DependencyProperty.Register("BackgroundImageOffsetX", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)(0d)));

    //.............. DependencyProperty: BackgroundImageOffsetY ........
    public static readonly DependencyProperty BackgroundImageOffsetYProperty = DependencyProperty.Register("BackgroundImageOffsetY", typeof(double), typeof(RadialGauge), new FrameworkPropertyMetadata((double)(0d)));

    //.............. DependencyProperty: BackgroundImage ........
    public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register("BackgroundImage", typeof(System.Windows.Media.ImageSource), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.Media.ImageSource)(null)));

    //.............. DependencyProperty: BGPortions ........
    public static readonly DependencyProperty BGPortionsProperty = DependencyProperty.Register("BGPortions", typeof(ObservableCollection<GaugePortion>), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((ObservableCollection<GaugePortion>)null, new System.Windows.PropertyChangedCallback(BGPortionsChanged)));

    //.............. DependencyProperty: BorderPortions ........
    public static readonly DependencyProperty BorderPortionsProperty = DependencyProperty.Register("BorderPortions", typeof(ObservableCollection<BorderGaugePortion>), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((ObservableCollection<BorderGaugePortion>)null, new System.Windows.PropertyChangedCallback(BorderPortionsChanged)));

    //.............. DependencyProperty: Fill ........
    public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(System.Windows.Media.Brush), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.Media.Brush)(null)));

    //.............. DependencyProperty: IsFullCircleBackground ........
    public static readonly DependencyProperty IsFullCircleBackgroundProperty = DependencyProperty.Register("IsFullCircleBackground", typeof(bool), typeof(RadialGauge));
    #endregion // Background

    #region Pointer
    //.............. DependencyProperty: ActualValue ........
    public static readonly DependencyProperty ActualValueProperty = DependencyProperty.Register("ActualValue", typeof(double), typeof(RadialGauge), new FrameworkPropertyMetadata((double)(0.0), new PropertyChangedCallback(OnActualValueChanged)));

    
    //.............. DependencyProperty: IsPointerCapVisible ........
    public static readonly DependencyProperty IsPointerCapVisibleProperty = DependencyProperty.Register("IsPointerCapVisible", typeof(bool), typeof(RadialGauge), new FrameworkPropertyMetadata((bool)true));

    //.............. DependencyProperty: IsPointerVisible ........
    public static readonly DependencyProperty IsPointerVisibleProperty = DependencyProperty.Register("IsPointerVisible", typeof(bool), typeof(Xceed.Wpf.Toolkit.RadialGauge), new System.Windows.FrameworkPropertyMetadata((bool)true));

    //.............. DependencyProperty: PointerOffset ........
    public static readonly DependencyProperty PointerOffsetProperty = DependencyProperty.Register("PointerOffset", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)(0d)));

    //.............. DependencyProperty: PointerTemplate ........
    public static readonly DependencyProperty PointerTemplateProperty = DependencyProperty.Register("PointerTemplate", typeof(System.Windows.DataTemplate), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.DataTemplate)(null)));

    //.............. DependencyProperty: PointerTooltipTemplate ........
    public static readonly DependencyProperty PointerTooltipTemplateProperty = DependencyProperty.Register("PointerTooltipTemplate", typeof(System.Windows.DataTemplate), typeof(Xceed.Wpf.Toolkit.RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.DataTemplate)(null)));
    #endregion // Pointer

    #region Value
    //.............. DependencyProperty: Value ........
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RadialGauge), new FrameworkPropertyMetadata((double)(0d), new PropertyChangedCallback(OnValueChanged), new CoerceValueCallback(OnCoerceValue)));

    //.............. DependencyProperty: ValueAnimation ........
    public static readonly DependencyProperty ValueAnimationProperty = DependencyProperty.Register("ValueAnimation", typeof(ValueAnimationType), typeof(RadialGauge));
    #endregion // Value

    #region Ticks
    //.............. DependencyProperty: IsTickLabelRotated ........
    public static readonly DependencyProperty IsTickLabelRotatedProperty = DependencyProperty.Register("IsTickLabelRotated", typeof(bool), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((bool)false, new System.Windows.PropertyChangedCallback(OnIsTickLabelRotatedChanged)));

    //.............. DependencyProperty: IsTickLabelVisible ........
    public static readonly DependencyProperty IsTickLabelVisibleProperty = DependencyProperty.Register("IsTickLabelVisible", typeof(bool), typeof(Xceed.Wpf.Toolkit.RadialGauge), new System.Windows.FrameworkPropertyMetadata((bool)true, new System.Windows.PropertyChangedCallback(OnIsTickLabelVisibleChanged)));

    //.............. DependencyProperty: IsTickMarkVisible ........
    public static readonly DependencyProperty IsTickMarkVisibleProperty = DependencyProperty.Register("IsTickMarkVisible", typeof(bool), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((bool)true, new System.Windows.PropertyChangedCallback(OnIsTickMarkVisibleChanged)));

    //.............. DependencyProperty: MajorTickCount ........
    public static readonly DependencyProperty MajorTickCountProperty = DependencyProperty.Register("MajorTickCount", typeof(int), typeof(RadialGauge), new FrameworkPropertyMetadata((int)(10), new System.Windows.PropertyChangedCallback(OnMajorTickTCountChanged)));

    //.............. DependencyProperty: MajorTickCustomLabels ........
    public static readonly DependencyProperty MajorTickCustomLabelsProperty = DependencyProperty.Register("MajorTickCustomLabels", typeof(string), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((string)string.Empty, new System.Windows.PropertyChangedCallback(OnMajorTickCustomLabelsChanged)));

    //.............. DependencyProperty: MajorTickLabelTemplate ........
    public static readonly DependencyProperty MajorTickLabelTemplateProperty = DependencyProperty.Register("MajorTickLabelTemplate", typeof(System.Windows.DataTemplate), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.DataTemplate)null, new System.Windows.PropertyChangedCallback(OnMajorTickLabelTemplateChanged)));

    //.............. DependencyProperty: MajorTickLabelOffset ........
    public static readonly DependencyProperty MajorTickLabelOffsetProperty = DependencyProperty.Register("MajorTickLabelOffset", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)0d, new System.Windows.PropertyChangedCallback(OnMajorTickLabelOffsetChanged)));

    //.............. DependencyProperty: MajorTickMarkTemplate ........
    public static readonly DependencyProperty MajorTickMarkTemplateProperty = DependencyProperty.Register("MajorTickMarkTemplate", typeof(System.Windows.DataTemplate), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.DataTemplate)null, new System.Windows.PropertyChangedCallback(OnMajorTickMarkTemplateChanged)));

    //.............. DependencyProperty: MiddleTickCount ........
    public static readonly DependencyProperty MiddleTickCountProperty = DependencyProperty.Register("MiddleTickCount", typeof(int), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((int)(2), new System.Windows.PropertyChangedCallback(OnMiddleTickCountChanged)));
    
    //.............. DependencyProperty: MiddleTickMarkTemplate ........
    public static readonly DependencyProperty MiddleTickMarkTemplateProperty = DependencyProperty.Register("MiddleTickMarkTemplate", typeof(System.Windows.DataTemplate), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.DataTemplate)null, new System.Windows.PropertyChangedCallback(OnMiddleTickMarkTemplateChanged)));

    //.............. DependencyProperty: MinorTickCount ........
    public static readonly DependencyProperty MinorTickCountProperty = DependencyProperty.Register("MinorTickCount", typeof(int), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((int)(2), new System.Windows.PropertyChangedCallback(OnMinorTickCountChanged)));

    //.............. DependencyProperty: MinorTickMarkTemplate ........
    public static readonly DependencyProperty MinorTickMarkTemplateProperty = DependencyProperty.Register("MinorTickMarkTemplate", typeof(System.Windows.DataTemplate), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.DataTemplate)null, new System.Windows.PropertyChangedCallback(OnMinorTickMarkTemplateChanged)));
    #endregion // Ticks

    #region Markers
    //.............. DependencyProperty: MarkerOffset ........
    public static readonly DependencyProperty MarkerOffsetProperty = DependencyProperty.Register("MarkerOffset", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)(0d), new System.Windows.PropertyChangedCallback(OnMarkerOffsetChanged)));

    //.............. DependencyProperty: Markers ........
    public static readonly DependencyProperty MarkersProperty = DependencyProperty.Register("Markers", typeof(ObservableCollection<Marker>), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((ObservableCollection<Marker>)(null), new System.Windows.PropertyChangedCallback(OnMarkersChanged)));

    //.............. DependencyProperty: MarkersTemplate ........
    public static readonly DependencyProperty MarkersTemplateProperty = DependencyProperty.Register("MarkersTemplate", typeof(System.Windows.DataTemplate), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.DataTemplate)(null), new System.Windows.PropertyChangedCallback(OnMarkersTemplateChanged)));
    #endregion // Markers

    #region Range(Minimum, Maximum)
    //.............. DependencyProperty: Minimum ........
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RadialGauge), new FrameworkPropertyMetadata((double)(0d), new System.Windows.PropertyChangedCallback(OnMinimumChanged)));

    //.............. DependencyProperty: Maximum ........
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RadialGauge), new FrameworkPropertyMetadata((double)(100d), new System.Windows.PropertyChangedCallback(OnMaximumChanged)));
    #endregion // Range

    #region NumericIndicator
    //.............. DependencyProperty: IsNumericIndicatorVisible ........
    public static readonly DependencyProperty IsNumericIndicatorVisibleProperty = DependencyProperty.Register("IsNumericIndicatorVisible", typeof(bool), typeof(RadialGauge));

    //.............. DependencyProperty: NumericIndicatorOffsetX ........
    public static readonly DependencyProperty NumericIndicatorOffsetXProperty = DependencyProperty.Register("NumericIndicatorOffsetX", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)(0d)));

    //.............. DependencyProperty: NumericIndicatorOffsetY ........
    public static readonly DependencyProperty NumericIndicatorOffsetYProperty = DependencyProperty.Register("NumericIndicatorOffsetY", typeof(double), typeof(RadialGauge), new FrameworkPropertyMetadata((double)(0d)));

    //.............. DependencyProperty: NumericIndicatorTemplate ........
    public static readonly DependencyProperty NumericIndicatorTemplateProperty = DependencyProperty.Register("NumericIndicatorTemplate", typeof(System.Windows.DataTemplate), typeof(RadialGauge));
    #endregion // NumericIndicator

    #region PointerCapStyle
    //.............. DependencyProperty: PointerCapStyle ........
    public static readonly DependencyProperty PointerCapStyleProperty = DependencyProperty.Register("PointerCapStyle", typeof(System.Windows.Style), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.Style)(null)));
    #endregion // PointerCapStyle

    #region Circular Paths (StartAngle, EndAngle, SweepDirection)
    //.............. DependencyProperty: EndAngle ........
    public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)(360d), new System.Windows.PropertyChangedCallback(OnEndAngleChanged)));

    //.............. DependencyProperty: StartAngle ........
    public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)(0d), new System.Windows.PropertyChangedCallback(OnStartAngleChanged)));

    //.............. DependencyProperty: Stroke ........
    public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(System.Windows.Media.Brush), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.Media.Brush)(null))); 

    //.............. DependencyProperty: StrokeThickness ........
    public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)1d, new System.Windows.PropertyChangedCallback(OnStrokeThicknessChanged)));
    
    //.............. DependencyProperty: SweepDirection ........
    public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register("SweepDirection", typeof(System.Windows.Media.SweepDirection), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((System.Windows.Media.SweepDirection)System.Windows.Media.SweepDirection.Clockwise, new System.Windows.PropertyChangedCallback(OnSweepDirectionChanged)));

    //.............. DependencyProperty: TickMarkOffset ........
    public static readonly DependencyProperty TickMarkOffsetProperty = DependencyProperty.Register("TickMarkOffset", typeof(double), typeof(RadialGauge), new System.Windows.FrameworkPropertyMetadata((double)0d, new System.Windows.PropertyChangedCallback(OnTickMarkOffsetChanged)));
    #endregion // Circular Paths
    #endregion // Dependency Properties

    #region Constructors -
    /// <summary>
    /// Points the default style key at this type, so the theme style for RadialGauge supplies the
    /// template with the PART_ elements.
    /// </summary>
    static RadialGauge()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialGauge), new FrameworkPropertyMetadata(typeof(RadialGauge)));
    }
    public RadialGauge()
    {
      // Each instance gets its own collections, because a collection used as a metadata default
      // would be shared by every gauge. SetCurrentValue still runs the change callbacks, which
      // hook CollectionChanged. Unlike SetValue, it does not make the collection a local value, so
      // a style setter can still replace it. The grids are null at this point, so the Update calls
      // in the callbacks return at once.
      SetCurrentValue(BGPortionsProperty, new ObservableCollection<GaugePortion>());
      SetCurrentValue(BorderPortionsProperty, new ObservableCollection<BorderGaugePortion>());
      SetCurrentValue(MarkersProperty, new ObservableCollection<Marker>());
      // Loaded triggers the first full rebuild, once the template has been applied and the control
      // has a size.
      Loaded += RadialGauge_Loaded;
    }
#endregion // Constructors

    #region Methods -
    /// <summary>
    /// Caches the template parts. It does not rebuild anything itself: the cached parts are filled
    /// by the next Loaded event, measure pass or property callback. A new template replaces all
    /// four references.
    /// </summary>
    public override void OnApplyTemplate() 
    { 
      base.OnApplyTemplate();
      _tickGrid = this.Template.FindName(PART_TickGrid, this) as Grid;
      _portionsGrid = this.Template.FindName(PART_PortionsGrid, this) as Grid;
      _markersGrid = this.Template.FindName(PART_MarkersGrid, this) as Grid;
      _pointer = this.Template.FindName(PART_Pointer, this) as Pointer;
    }
    /// <summary>
    /// Ticks, markers and the pointer depend on ActualWidth and ActualHeight, so they are rebuilt
    /// on every measure pass. ActualWidth and ActualHeight still hold the size from the last
    /// arrange here. Portions are not rebuilt in this method.
    /// </summary>
    protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
    {
      UpdateTicks();
      UpdateMarkers();
      UpdatePointer();
      return base.MeasureOverride(constraint);
    }
    /// <summary>
    /// Builds everything once the template parts exist. Portions are built here and in their
    /// callbacks, but not in MeasureOverride.
    /// </summary>
    private void RadialGauge_Loaded(object sender, System.Windows.RoutedEventArgs e) 
    { 
      UpdatePortions();
      UpdateTicks();
      UpdatePointer();
      UpdateMarkers();
    }
    /// <summary>
    /// Both portion collections share this handler, so a change to either one rebuilds every
    /// background and border pie.
    /// </summary>
    private void Portions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) { UpdatePortions(); }
    private void Markers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) { UpdateMarkers(); }
    /// <summary>
    /// Builds a DoubleAnimation from the current ActualValue to the new Value, then sets the easing
    /// that ValueAnimation selects. Linear keeps the animation without easing. Any other enum value
    /// returns null, and StartValueAnimation takes null to mean "jump without animating".
    /// </summary>
    protected virtual AnimationTimeline CreateValueAnimation(double startValue, double endValue, System.TimeSpan duration)
    {
      DoubleAnimation valueAnimation = new DoubleAnimation(startValue, endValue, duration);
      switch (ValueAnimation)
      {
        case ValueAnimationType.BackEase:
          // The easing objects are static fields, so every gauge uses the same instances.
          valueAnimation.EasingFunction = DefaultBackEaseFunction;
          return valueAnimation;

        case ValueAnimationType.PowerEase:
          valueAnimation.EasingFunction = DefaultPowerEaseFunction;
          return valueAnimation;

        case ValueAnimationType.ElasticEase:
          valueAnimation.EasingFunction = DefaultElasticEaseFunction;
          return valueAnimation;

        case ValueAnimationType.BounceEase:
          valueAnimation.EasingFunction = DefaultBounceEaseFunction;
          return valueAnimation;

        case ValueAnimationType.Linear:
          return valueAnimation;

        // A null result is expected here; StartValueAnimation then clears any running animation
        // and assigns the value directly.
        default:
          return null;
      }
    }
    #region Portions
    /// <summary>
    /// Moves the CollectionChanged subscription from the old collection to the new one, so edits to
    /// the replaced collection no longer trigger rebuilds. It then rebuilds once for the new
    /// contents.
    /// </summary>
    protected virtual void BGPortionsChanged(DependencyPropertyChangedEventArgs e)
    {
      var oldCollection = e.OldValue as INotifyCollectionChanged;
      var newCollection = e.NewValue as INotifyCollectionChanged;

      if (oldCollection != null)
      {
        oldCollection.CollectionChanged -= Portions_CollectionChanged;
      }

      if (newCollection != null)
      {
        newCollection.CollectionChanged += Portions_CollectionChanged;
      }

      UpdatePortions();
    }
    /// <summary>
    /// Does the same as BGPortionsChanged for the border collection, using the same shared handler.
    /// </summary>
    protected virtual void BorderPortionsChanged(DependencyPropertyChangedEventArgs e)
    {
        var oldCollection = e.OldValue as INotifyCollectionChanged;
        var newCollection = e.NewValue as INotifyCollectionChanged;

        if (oldCollection != null)
        {
            oldCollection.CollectionChanged -= Portions_CollectionChanged;
        }

        if (newCollection != null)
        {
            newCollection.CollectionChanged += Portions_CollectionChanged;
        }

        UpdatePortions();
    }

    /// <summary>
    /// Rebuilds all pies from scratch. For example, with StartAngle 0, EndAngle 270, clockwise, the
    /// span is 270; portions of 50 and 25 give a pie from 0 to 135 and another from 135 to 202.5.
    /// Counterclockwise, the same sizes give pies running down from 0 to -135 and from -135 to
    /// -202.5.
    /// </summary>
    private void UpdatePortions() 
    { 
      if (this._portionsGrid == null) return;
      // Clearing first matters because the method always adds a complete new set of pies; without
      // it, each call would stack duplicates.
      this._portionsGrid.Children.Clear();
      double totalDegrees = this.GetTotalDegrees();
      double nextAngle = StartAngle;
      double sweep = SweepDirection == System.Windows.Media.SweepDirection.Clockwise ? 1.0 : -1.0;
      foreach (GaugePortion p in BGPortions)
      {
        GaugePie pie = new GaugePie();
        pie.SweepDirection = SweepDirection;
        pie.StartAngle = nextAngle;
        // The pie's length in degrees is PortionSize percent of the span, signed by the direction.
        // Each EndAngle becomes the next StartAngle, so the pies touch with no gaps.
        pie.EndAngle = pie.StartAngle + (p.PortionSize / 100.0 * totalDegrees * sweep);
        nextAngle = pie.EndAngle;
        // Background pies are filled shapes without an outline. The gauge's StrokeThickness is
        // added to the margin so the pies sit inside the outer stroke.
        pie.StrokeThickness = 0.0;
        pie.Fill = new System.Windows.Media.SolidColorBrush(p.PortionColor);
        pie.Margin = new System.Windows.Thickness(p.Margin + StrokeThickness);
        this._portionsGrid.Children.Add(pie);
      }

      // Border portions start again from StartAngle. They are added after the background pies, so
      // they draw on top of them.
      nextAngle = StartAngle;
      foreach (BorderGaugePortion p in BorderPortions)
      {
          GaugePie pie = new GaugePie();
          pie.SweepDirection = SweepDirection;
          pie.StartAngle = nextAngle;
          pie.EndAngle = pie.StartAngle + (p.PortionSize / 100.0 * totalDegrees * sweep);
          nextAngle = pie.EndAngle;
          pie.StrokeThickness = p.StrokeThickness;
          pie.Stroke = new System.Windows.Media.SolidColorBrush(p.PortionColor);
          // A transparent fill with IsClosed false leaves only the portion's stroke visible along
          // the arc.
          pie.Fill = new System.Windows.Media.SolidColorBrush(Colors.Transparent);
          pie.Margin = new System.Windows.Thickness(p.Margin + StrokeThickness);
          pie.IsClosed = false;
          this._portionsGrid.Children.Add(pie);
      }
    }
    /// <summary>
    /// Returns the arc's span in degrees, moving from StartAngle to EndAngle in SweepDirection and
    /// wrapping through 360 where needed. For example, clockwise from 300 to 60 gives 360 - 300 +
    /// 60 = 120, and counterclockwise from 60 to 300 gives 360 - 300 + 60 = 120. Equal angles give
    /// 0 clockwise but 360 counterclockwise.
    /// </summary>
    private double GetTotalDegrees()
    {
      if (SweepDirection == System.Windows.Media.SweepDirection.Clockwise)
      {
        if (EndAngle >= StartAngle)
        {
          return (EndAngle - StartAngle);
        }
        else
        {
          return (360.0 - StartAngle + EndAngle);
        }
      }
      else
      {
        if (EndAngle >= StartAngle)
        {
          return (360.0 - EndAngle + StartAngle);
        }
        else
        {
          return (StartAngle - EndAngle);
        }
      }
    }
    #endregion // Portions

    #region Ticks
    /// <summary>
    /// Rebuilds every tick. For example, with a span of 270, a range of 0 to 100 and the default
    /// counts 10, 2 and 2, the steps are 27 degrees between major ticks, 10 units between labels,
    /// 13.5 degrees to the middle tick and 6.75 degrees between minor ticks.
    /// </summary>
    private void UpdateTicks() 
    {
      if (this._tickGrid == null) return;
      double totalDegrees = GetTotalDegrees();
      // majorStep is in degrees; majorRangeStep is the value step between neighbouring major
      // labels.
      double majorStep = totalDegrees / MajorTickCount;
      double totalRange = Maximum - Minimum;
      double majorRangeStep = totalRange / MajorTickCount;
      double middleStep = majorStep / MiddleTickCount;
      double minorStep = middleStep / MinorTickCount;
      double sweep = SweepDirection == System.Windows.Media.SweepDirection.Clockwise ? 1.0 : -1.0;
      this._tickGrid.Children.Clear();
      // The loop is inclusive, so it places a major tick at both StartAngle and the far end of the
      // arc.
      for (int iMajor = 0; iMajor <= MajorTickCount; iMajor++)
      {
        Tick majorTick = new Tick();
        majorTick.TickType = TickTypeEnum.Major;
        majorTick.IsMarkVisible = this.IsTickMarkVisible;
        majorTick.IsLabelVisible = this.IsTickLabelVisible;
        majorTick.MarkTemplate = MajorTickMarkTemplate;
        majorTick.Angle = StartAngle + (iMajor * majorStep * sweep);

        // Labels are split on commas without trimming, so any spaces are kept. A tick with no
        // matching entry gets an empty label; for example, "Lo,Hi" leaves every tick from the
        // third on blank.
        if (!string.IsNullOrEmpty(this.MajorTickCustomLabels))
        {
            string[] labels = this.MajorTickCustomLabels.Split(',');
            majorTick.Label = iMajor < labels.Count() ? labels[iMajor] : "";
        }
        else
        {
            // On a full 360-degree circle, the last major tick lands on the same spot as the first
            // one. The first label is therefore blanked so the two do not overlap. Otherwise the
            // label is the value at that tick, boxed as a double: with Minimum 0 and a step of 10,
            // the labels are 0, 10, ..., 100.
            majorTick.Label = ((iMajor == 0) && (totalDegrees == 360.0)) ? "" : (object)(Minimum + (iMajor * majorRangeStep));
        }

        // Rotated labels take the tick's own angle; unrotated labels stay upright at 0.
        majorTick.LabelAngle = IsTickLabelRotated ? majorTick.Angle : 0.0;
        majorTick.LabelTemplate = MajorTickLabelTemplate;
        // Marks and labels are placed on the same angle with separate radius offsets, so labels
        // can sit inside or outside the marks.
        majorTick.MarkPosition = GetPosition(majorTick.Angle, TickMarkOffset);
        majorTick.LabelPosition = GetPosition(majorTick.Angle, MajorTickLabelOffset);
        this._tickGrid.Children.Add(majorTick);

        // The last major tick ends the scale, so no minor or middle ticks follow it.
        if (iMajor < MajorTickCount)
        {
          // Fills the first middle sub-interval, between the major tick and the first middle tick.
          // In the example, this adds a minor tick at +6.75 degrees.
          for (int iMinor1 = 1; iMinor1 < MinorTickCount; iMinor1++)
          {
            Tick minorTick = new Tick();
            minorTick.TickType = TickTypeEnum.Minor;
            minorTick.IsMarkVisible = this.IsTickMarkVisible;
            minorTick.MarkTemplate = MinorTickMarkTemplate;
            minorTick.Angle = majorTick.Angle + (iMinor1 * minorStep * sweep);
            minorTick.MarkPosition = GetPosition(minorTick.Angle, TickMarkOffset);
            this._tickGrid.Children.Add(minorTick);
          }
          // Each middle tick is followed by its own minor ticks, so together with the loop above
          // every sub-interval gets them. In the example, this adds a middle tick at +13.5 degrees
          // and a minor tick at +20.25 degrees.
          for (int iMiddle = 1; iMiddle < MiddleTickCount; iMiddle++)
          {
            Tick middleTick = new Tick();
            middleTick.TickType = TickTypeEnum.Middle;
            middleTick.IsMarkVisible = this.IsTickMarkVisible;
            middleTick.MarkTemplate = MiddleTickMarkTemplate;
            middleTick.Angle = majorTick.Angle + (iMiddle * middleStep * sweep);
            middleTick.MarkPosition = GetPosition(middleTick.Angle, TickMarkOffset);
            this._tickGrid.Children.Add(middleTick);

            for (int iMinor = 1; iMinor < MinorTickCount; iMinor++)
            {
              Tick minorTick = new Tick();
              minorTick.TickType = TickTypeEnum.Minor;
              minorTick.IsMarkVisible = this.IsTickMarkVisible;
              minorTick.MarkTemplate = MinorTickMarkTemplate;
              minorTick.Angle = middleTick.Angle + (iMinor * minorStep * sweep);
              minorTick.MarkPosition = GetPosition(minorTick.Angle, TickMarkOffset);
              this._tickGrid.Children.Add(minorTick);
            }
          }
        }
      }
    }
    /// <summary>
    /// Each of these tick settings rebuilds the whole tick set, so one change costs a full
    /// UpdateTicks pass.
    /// </summary>
    protected virtual void OnIsTickLabelRotatedChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnIsTickLabelVisibleChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnIsTickMarkVisibleChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMajorTickTCountChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMajorTickCustomLabelsChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMajorTickLabelTemplateChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMajorTickLabelOffsetChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMajorTickMarkTemplateChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMiddleTickCountChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMiddleTickMarkTemplateChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMinorTickCountChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    protected virtual void OnMinorTickMarkTemplateChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    #endregion // Ticks

    #region Pointer
    /// <summary>
    /// Sets the pointer's rotation from ActualValue, not Value, so it follows the animation frame
    /// by frame. With a zero-width range, the fraction below cannot be computed, so the pointer is
    /// left where it is.
    /// </summary>
    private void UpdatePointer() 
    {
      if (this._pointer == null) return;
      if (Maximum - Minimum == 0) return;
      double sweep = SweepDirection == System.Windows.Media.SweepDirection.Clockwise ? 1.0 : -1.0;
      // The fraction of the range covered. For example, Minimum 0, Maximum 100 and ActualValue 25
      // give 0.25; with StartAngle 0 and a clockwise span of 270, this gives an angle of 67.5.
      double realValue = (ActualValue - Minimum) / (Maximum - Minimum);
      double angle = StartAngle + realValue * GetTotalDegrees() * sweep;
      // These are half the control's size minus the outer stroke, so the pointer direction
      // accounts for a gauge that is wider than it is tall.
      double scaleDiameterCircleX = (this.ActualWidth / 2) - StrokeThickness;
      double scaleDiameterCircleY = (this.ActualHeight / 2) - StrokeThickness;
      double angleInRadians = angle * Math.PI / 180.0;
      // Takes the point at the given angle on an ellipse with those two radii, then measures its
      // direction with Atan2. When width equals height, the result is the angle itself, normalized
      // to the range -180 to 180 (270 becomes -90). When they differ, the pointer tilts toward the
      // wider axis.
      Point pointedAngle = new Point(scaleDiameterCircleX * Math.Sin(angleInRadians), scaleDiameterCircleY * Math.Cos(angleInRadians));
      double angleRotation = Math.Atan2(pointedAngle.X, pointedAngle.Y);
      this._pointer.Angle = angleRotation * 180.0 / Math.PI;
    }
    /// <summary>
    /// Runs on every animation frame, since the animation writes ActualValue on each tick.
    /// </summary>
    protected virtual void OnActualValueChanged(DependencyPropertyChangedEventArgs e) { UpdatePointer(); }
    #endregion // Pointer

    #region Markers
    /// <summary>
    /// Re-adds the markers whose value lies inside the range and skips the others, which therefore
    /// disappear from the grid. Each marker's Angle, Position and ContentTemplate are overwritten
    /// on every call. For example, a marker at 40 on a 0 to 100 range, with StartAngle 0 and a
    /// clockwise span of 270, lands at 108 degrees.
    /// </summary>
    private void UpdateMarkers() 
    {
      if (this._markersGrid == null) return;
      // Clearing removes each Marker from the grid, so it can be added again below without already
      // having a parent.
      this._markersGrid.Children.Clear();
      double totalDegrees = GetTotalDegrees();
      double totalRange = Maximum - Minimum;
      double sweep = SweepDirection == System.Windows.Media.SweepDirection.Clockwise ? 1.0 : -1.0;
      foreach (Marker m in Markers)
      {
        if (m.Value < Minimum || m.Value > Maximum) continue;
        double val = (m.Value - Minimum) / totalRange;
        m.Angle = StartAngle + (GetTotalDegrees() * val * sweep);
        m.Position = GetPosition(m.Angle, MarkerOffset);
        m.ContentTemplate = MarkersTemplate;
        this._markersGrid.Children.Add(m);
      }
    }
    protected virtual void OnMarkerOffsetChanged(DependencyPropertyChangedEventArgs e) { UpdateMarkers(); }
    /// <summary>
    /// Moves the CollectionChanged subscription from the old marker collection to the new one, then
    /// rebuilds the markers once.
    /// </summary>
    protected virtual void OnMarkersChanged(DependencyPropertyChangedEventArgs e)
    {
      var oldCollection = e.OldValue as INotifyCollectionChanged;
      var newCollection = e.NewValue as INotifyCollectionChanged;

      if (oldCollection != null)
      {
        oldCollection.CollectionChanged -= Markers_CollectionChanged;
      }

      if (newCollection != null)
      {
        newCollection.CollectionChanged += Markers_CollectionChanged;
      }

      UpdateMarkers();
    }
    protected virtual void OnMarkersTemplateChanged(DependencyPropertyChangedEventArgs e) { UpdateMarkers(); }
    #endregion // Markers

    #region Value
    /// <summary>
    /// Re-runs OnCoerceValue against the current range. WPF keeps the uncoerced base value, so
    /// widening the range can bring back a value that was clamped before. For example, Value 150
    /// with Maximum 100 shows 100; raising Maximum to 200 then yields 150.
    /// </summary>
    private void CoerceValue()
    {
      base.CoerceValue(ValueProperty);
    }
    /// <summary>
    /// Also runs when re-coercion changes the effective value, so a range change that moves Value
    /// animates the pointer as well.
    /// </summary>
    protected virtual void OnValueChanged(DependencyPropertyChangedEventArgs e) 
    {
      StartValueAnimation();
    }
    /// <summary>
    /// These are static and shared by all gauges, so changing one of them changes the animation of
    /// every RadialGauge.
    /// </summary>
    protected static EasingFunctionBase DefaultBackEaseFunction = new BackEase { EasingMode = EasingMode.EaseOut, Amplitude = .33};
    protected static EasingFunctionBase DefaultPowerEaseFunction = new PowerEase{EasingMode = EasingMode.EaseOut, Power = 3.0};
    protected static EasingFunctionBase DefaultElasticEaseFunction = new ElasticEase { EasingMode = EasingMode.EaseOut, Oscillations = 2, Springiness = 4.5 };
    protected static EasingFunctionBase DefaultBounceEaseFunction = new BounceEase{EasingMode = EasingMode.EaseOut, Bounces = 3, Bounciness = 3};
    /// <summary>
    /// The animation length in milliseconds, read each time an animation starts. It is static and
    /// writable, so assigning it affects every gauge from the next value change on.
    /// </summary>
    protected static double DefaultAnimationDuration = 750;

    /// <summary>
    /// Starts from ActualValue, which returns the current animated value. A new Value set during an
    /// animation therefore continues from wherever the pointer is, and BeginAnimation replaces the
    /// running animation.
    /// </summary>
    private void StartValueAnimation()
    {
      var animation = CreateValueAnimation(ActualValue, Value, TimeSpan.FromMilliseconds(RadialGauge.DefaultAnimationDuration));
      if (animation != null)
      {
        BeginAnimation(RadialGauge.ActualValueProperty, animation);
      }
      else
      {
        // The running animation must be removed first. An animation holds its final value and
        // would override a directly assigned ActualValue, so without this step the pointer would
        // not move.
        BeginAnimation(RadialGauge.ActualValueProperty, null);
        ActualValue = Value;
      }
    }
    #endregion // Value
    
    #region Range
    /// <summary>
    /// The range affects tick labels, the pointer fraction and marker angles, but not pie angles,
    /// so portions are left as they are.
    /// </summary>
    protected virtual void OnMaximumChanged(DependencyPropertyChangedEventArgs e) { CoerceValue(); UpdateTicks(); UpdatePointer(); UpdateMarkers(); }
    protected virtual void OnMinimumChanged(DependencyPropertyChangedEventArgs e) { CoerceValue(); UpdateTicks(); UpdatePointer(); UpdateMarkers(); }
    #endregion // Range

    #region Circular Paths
    /// <summary>
    /// Angle and direction changes move every element on the arc, so all four parts are rebuilt.
    /// </summary>
    protected virtual void OnEndAngleChanged(DependencyPropertyChangedEventArgs e) { UpdatePortions(); UpdateTicks(); UpdatePointer(); UpdateMarkers(); }
    protected virtual void OnStartAngleChanged(DependencyPropertyChangedEventArgs e) { UpdatePortions(); UpdateTicks(); UpdatePointer(); UpdateMarkers(); }
    /// <summary>
    /// The pointer is not recomputed here; it picks up the new thickness the next time
    /// UpdatePointer runs, such as on a measure pass.
    /// </summary>
    protected virtual void OnStrokeThicknessChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); UpdatePortions(); UpdateMarkers(); }
    protected virtual void OnSweepDirectionChanged(DependencyPropertyChangedEventArgs e) { UpdatePortions(); UpdateTicks(); UpdatePointer(); UpdateMarkers(); }
    protected virtual void OnTickMarkOffsetChanged(DependencyPropertyChangedEventArgs e) { UpdateTicks(); }
    /// <summary>
    /// Returns a vector from the control's center to the point on an ellipse at the given angle.
    /// The angle is shifted by -90 so that 0 points straight up and growing angles turn clockwise
    /// on screen, where y grows downward. For example, in a 200 by 200 control with StrokeThickness
    /// 1 and an offset of -20, the radius is 79, so angle 90 gives (79, 0) and angle 0 gives (0,
    /// -79).
    /// </summary>
    private System.Windows.Point GetPosition(double angle, double offset) 
    {
      double xCenter = (this.ActualWidth / 2) - StrokeThickness + offset;
      double yCenter = (this.ActualHeight / 2) - StrokeThickness + offset;
      double angleInRadians = (-90 + angle) * Math.PI / 180.0;
      return new System.Windows.Point(xCenter * Math.Cos(angleInRadians), yCenter * Math.Sin(angleInRadians));
    }
    #endregion // Circular Paths

    #endregion // Methods

    #region Members -
    /// <summary>
    /// Each grid or pointer field stays null until OnApplyTemplate finds the part. The name
    /// constants must match the TemplatePart attributes and the names used in the template.
    /// </summary>
    private Grid _tickGrid = null;
    private const string PART_TickGrid = "PART_TickGrid";
    private Grid _portionsGrid = null;
    private const string PART_PortionsGrid = "PART_PortionsGrid";
    private Grid _markersGrid = null;
    private const string PART_MarkersGrid = "PART_MarkersGrid";
    private Pointer _pointer = null;
    private const string PART_Pointer = "PART_Pointer";
    #endregion // Members
  }
}
