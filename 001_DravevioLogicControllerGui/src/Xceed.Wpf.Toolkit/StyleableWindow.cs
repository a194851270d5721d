/*
 * Turns a standard WPF Window into one whose whole frame is drawn by a templated WindowControl.
 * The real WindowStyle is forced to None and AllowsTransparency to true, and coercion throws on
 * any other value. After the template is applied, the header, icon, button and resize-thumb events
 * of the WindowControl named PART_WindowControl are routed into virtual handlers. Each handler
 * re-raises a window-level routed event with the window as source and runs a default action only
 * if no listener marks it handled. Default actions are dragging, maximizing, minimizing, closing,
 * resizing and showing the Win32 system menu through user32 calls.
 */
using System;
using System.Windows;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Primitives;
using System.Runtime.InteropServices;
using Xceed.Wpf.Toolkit.Core;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// OnApplyTemplate looks this part up by name; if the template lacks it or it is not a
    /// WindowControl, _windowControl stays null and no header, button or resize events are
    /// forwarded.
    /// </summary>
    [TemplatePart(Name = PART_WindowControl, Type = typeof(WindowControl))]
    public class StyleableWindow : System.Windows.Window
    {
        #region Dependency Properties

        /// <summary>
        /// AddOwner reuses the WindowControl property identifier and its metadata, so a value set
        /// here is held under the same key WindowControl uses and needs no new registration.
        /// </summary>
        public static readonly DependencyProperty CloseButtonStyleProperty
                    = WindowControl.CloseButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty CloseButtonVisibilityProperty
                    = WindowControl.CloseButtonVisibilityProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty MaximizeButtonStyleProperty
                    = WindowControl.MaximizeButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty MinimizeButtonStyleProperty
                    = WindowControl.MinimizeButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty RestoreButtonStyleProperty
                    = WindowControl.RestoreButtonStyleProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// Registered on this class only, not shared with WindowControl; its default is null.
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register( "TitleForeground", typeof( Brush ),
                                                                                                        typeof( StyleableWindow ),
                                                                                                        new UIPropertyMetadata( null ) );

        /// <summary>
        /// Default brush is white with alpha 179 of 255, so roughly 70 percent opaque.
        /// </summary>
        public static readonly DependencyProperty TitleShadowBrushProperty = DependencyProperty.Register( "TitleShadowBrush", typeof( Brush ),
                                                                                                typeof( StyleableWindow ),
                                                                                                new UIPropertyMetadata( new SolidColorBrush( System.Windows.Media.Color.FromArgb( 179, 255, 255, 255 ) ) ) );

        public static readonly DependencyProperty WindowBackgroundProperty
                    = WindowControl.WindowBackgroundProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty WindowBorderBrushProperty
                    = WindowControl.WindowBorderBrushProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty WindowOpacityProperty
                    = WindowControl.WindowOpacityProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty WindowBorderThicknessProperty
                    = WindowControl.WindowBorderThicknessProperty.AddOwner( typeof( StyleableWindow ) );

        public static readonly DependencyProperty WindowInactiveBackgroundProperty
                    = WindowControl.WindowInactiveBackgroundProperty.AddOwner( typeof( StyleableWindow ) );

        /// <summary>
        /// The real WindowStyle is always coerced to None, so this separate property holds the
        /// style choice; within this class it is only referred to by name in the error thrown by
        /// CoerceWindowStyleProperty.
        /// </summary>
        public static readonly DependencyProperty WindowStyleOverrideProperty = DependencyProperty.Register( "WindowStyleOverride", typeof( WindowStyle ),
                                                                                                              typeof( StyleableWindow ),
                                                                                                              new System.Windows.PropertyMetadata( WindowStyle.SingleBorderWindow ) );

        public static readonly DependencyProperty WindowThicknessProperty
                    = WindowControl.WindowThicknessProperty.AddOwner( typeof( StyleableWindow ) );

        #endregion Dependency Properties

        #region Routed Events

        /// <summary>
        /// Routed events are borrowed from WindowControl with AddOwner; the handlers below raise
        /// them again with this window as source, after the WindowControl's own raise has been
        /// marked handled.
        /// </summary>
        public static readonly RoutedEvent HeaderMouseLeftButtonClickedEvent
                    = WindowControl.HeaderMouseLeftButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent HeaderMouseLeftButtonDoubleClickedEvent
                    = WindowControl.HeaderMouseLeftButtonDoubleClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent HeaderMouseRightButtonClickedEvent
                    = WindowControl.HeaderMouseRightButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent HeaderIconClickedEvent
                    = WindowControl.HeaderIconClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent HeaderIconDoubleClickedEvent
                    = WindowControl.HeaderIconDoubleClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent CloseButtonClickedEvent
                    = WindowControl.CloseButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent MaximizeButtonClickedEvent
                    = WindowControl.MaximizeButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent MinimizeButtonClickedEvent
                    = WindowControl.MinimizeButtonClickedEvent.AddOwner( typeof( StyleableWindow ) );

        public static readonly RoutedEvent WindowResizeThumbDragEvent
                    = WindowControl.WindowResizeThumbDragEvent.AddOwner( typeof( StyleableWindow ) );

        #endregion Routed Events

        #region Private Members

        /// <summary>
        /// Name that the template must give its WindowControl for OnApplyTemplate to find it.
        /// </summary>
        private const string PART_WindowControl = "PART_WindowControl";

        /// <summary>
        /// Message posted by ShowSystemMenu, carrying as wParam the command that TrackPopupMenu
        /// returned.
        /// </summary>
        private const int SystemCommand = 0x0112;
        /// <summary>
        /// Flag passed to TrackPopupMenu so that it returns the chosen item id, which
        /// ShowSystemMenu then posts itself.
        /// </summary>
        private const int SystemMenuReturnCommand = ( int )0x0100;

        /// <summary>
        /// Flag values for EnableMenuItem, picked in ShowSystemMenu from the current WindowState.
        /// </summary>
        private const int SystemMenuItem_Enabled = 0x0000;
        private const int SystemMenuItem_Disabled = 0x0001;
        /// <summary>
        /// Command ids of the system menu items that ShowSystemMenu enables, disables or makes the
        /// default.
        /// </summary>
        private const int SystemMenuItem_Size = 0xF000;
        private const int SystemMenuItem_Move = 0xF010;
        private const int SystemMenuItem_Restore = 0xF120;
        private const int SystemMenuItem_Maximize = 0xF030;

        /// <summary>
        /// Field order Left, Top, Right, Bottom as four ints gives the layout TrackPopupMenu
        /// expects for its rectangle argument; reordering the fields would change what is
        /// marshaled.
        /// </summary>
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Set only in OnApplyTemplate and null before that; IsCurrentWindow compares event sources
        /// against it, and ShowSystemMenu reads its thickness and header height.
        /// </summary>
        private WindowControl _windowControl;

        #endregion Private Members

        /// <summary>
        /// Runs once per type, so every StyleableWindow starts with these defaults and coercions
        /// before any instance is built.
        /// </summary>
        static StyleableWindow()
        {
            // Points the default style lookup at StyleableWindowKey instead of the type itself, so
            // the theme resource under that key supplies the template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( StyleableWindow ), new FrameworkPropertyMetadata( typeof( StyleableWindowKey ) ) );

            // Default becomes None, and CoerceWindowStyleProperty throws for any other value, so
            // the system-drawn frame is never shown.
            Window.WindowStyleProperty.OverrideMetadata( typeof( StyleableWindow ), new FrameworkPropertyMetadata( WindowStyle.None, null, new CoerceValueCallback( CoerceWindowStyleProperty ) ) );
            // Default becomes true, and CoerceAllowTransparancyProperty throws on false.
            Window.AllowsTransparencyProperty.OverrideMetadata( typeof( StyleableWindow ), new FrameworkPropertyMetadata( true, null, new CoerceValueCallback( CoerceAllowTransparancyProperty ) ) );
        }

        /// <summary>
        /// All setup is in the static constructor and OnApplyTemplate, so there is nothing to do
        /// per instance here.
        /// </summary>
        public StyleableWindow()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the <see cref="Style"/> used to display the close button
        /// </summary>
        public Style CloseButtonStyle
        {
            get
            {
                return ( Style )GetValue( CloseButtonStyleProperty );
            }
            set
            {
                SetValue( CloseButtonStyleProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the close button's visibility
        /// </summary>
        public System.Windows.Visibility CloseButtonVisibility
        {
            get
            {
                return ( Visibility )GetValue( CloseButtonVisibilityProperty );
            }
            set
            {
                SetValue( CloseButtonVisibilityProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Style"/> used to display the maximize/restore button
        /// </summary>
        public Style MaximizeButtonStyle
        {
            get
            {
                return ( Style )GetValue( MaximizeButtonStyleProperty );
            }
            set
            {
                SetValue( MaximizeButtonStyleProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Style"/> used to display the minimize button
        /// </summary>
        public Style MinimizeButtonStyle
        {
            get
            {
                return ( Style )GetValue( MinimizeButtonStyleProperty );
            }
            set
            {
                SetValue( MinimizeButtonStyleProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Style"/> used to display the restore button
        /// </summary>
        public Style RestoreButtonStyle
        {
            get
            {
                return ( Style )GetValue( RestoreButtonStyleProperty );
            }
            set
            {
                SetValue( RestoreButtonStyleProperty, value );
            }
        }

        /// <summary>
        /// Title color
        /// </summary>
        public Brush TitleForeground
        {
            get
            {
                return ( Brush )GetValue( TitleForegroundProperty );
            }
            set
            {
                SetValue( TitleForegroundProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the title shadow brush.
        /// </summary>
        /// <value>The title shadow brush.</value>
        public Brush TitleShadowBrush
        {
            get
            {
                return ( Brush )GetValue( TitleShadowBrushProperty );
            }
            set
            {
                SetValue( TitleShadowBrushProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Media.Brush"/> to use for the window background
        /// </summary>
        public Brush WindowBackground
        {
            get
            {
                return ( Brush )GetValue( WindowBackgroundProperty );
            }
            set
            {
                SetValue( WindowBackgroundProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Media.Brush"/> used to paint the border
        /// </summary>
        public Brush WindowBorderBrush
        {
            get
            {
                return ( Brush )GetValue( WindowBorderBrushProperty );
            }
            set
            {
                SetValue( WindowBorderBrushProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the window
        /// </summary>
        public double WindowOpacity
        {
            get
            {
                return ( double )GetValue( WindowOpacityProperty );
            }
            set
            {
                SetValue( WindowOpacityProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the window's border
        /// </summary>
        public Thickness WindowBorderThickness
        {
            get
            {
                return ( Thickness )GetValue( WindowBorderThicknessProperty );
            }
            set
            {
                SetValue( WindowBorderThicknessProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Media.Brush"/> to apply at the background of the window when it is not focused.
        /// </summary>
        public Brush WindowInactiveBackground
        {
            get
            {
                return ( Brush )GetValue( WindowInactiveBackgroundProperty );
            }
            set
            {
                SetValue( WindowInactiveBackgroundProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the window's style
        /// </summary>
        public WindowStyle WindowStyleOverride
        {
            get
            {
                return ( WindowStyle )GetValue( WindowStyleOverrideProperty );
            }
            set
            {
                SetValue( WindowStyleOverrideProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the window
        /// </summary>
        public Thickness WindowThickness
        {
            get
            {
                return ( Thickness )GetValue( WindowThicknessProperty );
            }
            set
            {
                SetValue( WindowThicknessProperty, value );
            }
        }
        #endregion

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // A further check at template time: a WindowStyle other than None throws
            // System.IO.InvalidDataException before any event wiring happens.
            base.OnApplyTemplate();

            if( this.WindowStyle != WindowStyle.None )
                throw new System.IO.InvalidDataException( "Property WindowStyle should be None. Use WindowStyleOverride to change the style of the StyleableWindow." );

            // This branch runs only when an earlier template had already supplied a control.
            if( _windowControl != null )
            {
                _windowControl.HeaderMouseLeftButtonClicked -= ( o, e ) => OnHeaderMouseLeftButtonClicked( e );
                _windowControl.HeaderMouseLeftButtonDoubleClicked -= ( o, e ) => OnHeaderMouseLeftButtonDoubleClicked( e );
                _windowControl.HeaderMouseRightButtonClicked -= ( o, e ) => OnHeaderMouseRightButtonClicked( e );
                _windowControl.HeaderIconClicked -= ( o, e ) => OnHeaderIconClicked( e );
                _windowControl.HeaderIconDoubleClicked -= ( o, e ) => OnHeaderIconDoubleClicked( e );
                _windowControl.CloseButtonClicked -= ( o, e ) => OnCloseButtonClicked( e );
                _windowControl.MaximizeButtonClicked -= ( o, e ) => OnMaximizeButtonClicked( e );
                _windowControl.MinimizeButtonClicked -= ( o, e ) => OnMinimizeButtonClicked( e );
                _windowControl.WindowResizeThumbDrag -= ( o, e ) => OnWindowResize( e );
            }

            // FindName with this window as templated parent; the as-cast yields null when the part
            // is missing or of another type.
            _windowControl = this.Template.FindName( PART_WindowControl, this ) as WindowControl;

            if( _windowControl != null )
            {
                // Each lambda drops the sender and passes only the event args to the matching
                // virtual handler, which then checks OriginalSource itself.
                _windowControl.HeaderMouseLeftButtonClicked += ( o, e ) => OnHeaderMouseLeftButtonClicked( e );
                _windowControl.HeaderMouseLeftButtonDoubleClicked += ( o, e ) => OnHeaderMouseLeftButtonDoubleClicked( e );
                _windowControl.HeaderMouseRightButtonClicked += ( o, e ) => OnHeaderMouseRightButtonClicked( e );
                _windowControl.HeaderIconClicked += ( o, e ) => OnHeaderIconClicked( e );
                _windowControl.HeaderIconDoubleClicked += ( o, e ) => OnHeaderIconDoubleClicked( e );
                _windowControl.CloseButtonClicked += ( o, e ) => OnCloseButtonClicked( e );
                _windowControl.MaximizeButtonClicked += ( o, e ) => OnMaximizeButtonClicked( e );
                _windowControl.MinimizeButtonClicked += ( o, e ) => OnMinimizeButtonClicked( e );
                _windowControl.WindowResizeThumbDrag += ( o, e ) => OnWindowResize( e );
            }
        }

        #region CLR Event

        /// <summary>
        /// Wraps the routed event as a CLR event so handlers go through AddHandler and receive the
        /// copy this window raises, with the window as Source.
        /// </summary>
        public event MouseButtonEventHandler HeaderMouseLeftButtonClicked
        {
            add
            {
                AddHandler( HeaderMouseLeftButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( HeaderMouseLeftButtonClickedEvent, value );
            }
        }

        public event MouseButtonEventHandler HeaderMouseLeftButtonDoubleClicked
        {
            add
            {
                AddHandler( HeaderMouseLeftButtonDoubleClickedEvent, value );
            }
            remove
            {
                RemoveHandler( HeaderMouseLeftButtonDoubleClickedEvent, value );
            }
        }

        public event MouseButtonEventHandler HeaderMouseRightButtonClicked
        {
            add
            {
                AddHandler( HeaderMouseRightButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( HeaderMouseRightButtonClickedEvent, value );
            }
        }

        public event MouseButtonEventHandler HeaderIconClicked
        {
            add
            {
                AddHandler( HeaderIconClickedEvent, value );
            }
            remove
            {
                RemoveHandler( HeaderIconClickedEvent, value );
            }
        }

        public event MouseButtonEventHandler HeaderIconDoubleClicked
        {
            add
            {
                AddHandler( HeaderIconDoubleClickedEvent, value );
            }
            remove
            {
                RemoveHandler( HeaderIconDoubleClickedEvent, value );
            }
        }

        /// <summary>
        /// Close, maximize and minimize events carry plain RoutedEventArgs, unlike the header
        /// events, which carry MouseButtonEventArgs.
        /// </summary>
        public event RoutedEventHandler CloseButtonClicked
        {
            add
            {
                AddHandler( CloseButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( CloseButtonClickedEvent, value );
            }
        }

        public event RoutedEventHandler MaximizeButtonClicked
        {
            add
            {
                AddHandler( MaximizeButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( MaximizeButtonClickedEvent, value );
            }
        }

        public event RoutedEventHandler MinimizeButtonClicked
        {
            add
            {
                AddHandler( MinimizeButtonClickedEvent, value );
            }
            remove
            {
                RemoveHandler( MinimizeButtonClickedEvent, value );
            }
        }

        /// <summary>
        /// Handlers receive the resize args copied in OnWindowResize; marking them handled stops
        /// the default ResizeWindow call.
        /// </summary>
        public event WindowResizeDragEventHandler WindowResizeThumbDrag
        {
            add
            {
                AddHandler( WindowResizeThumbDragEvent, value );
            }
            remove
            {
                RemoveHandler( WindowResizeThumbDragEvent, value );
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// None passes through unchanged; any other value throws InvalidOperationException whose
        /// message names WindowStyleOverride, taken from the lambda by ReflectionHelper. Setting
        /// WindowStyle to ToolWindow, for example, throws and points the caller to
        /// WindowStyleOverride.
        /// </summary>
        private static object CoerceWindowStyleProperty( DependencyObject sender, object value )
        {
            if( ( WindowStyle )value == WindowStyle.None )
                return WindowStyle.None;

            string name = ReflectionHelper.GetPropertyOrFieldName( () => ( ( StyleableWindow )sender ).WindowStyleOverride );

            throw new InvalidOperationException( string.Format( "You cannot set the WindowStyle of a StyleableWindow to something else than None. Use {0} property instead", name ) );
        }

        /// <summary>
        /// Coercion never keeps false: false throws InvalidOperationException and true is returned
        /// as is.
        /// </summary>
        private static object CoerceAllowTransparancyProperty( DependencyObject sender, object value )
        {
            if( ( bool )value == false )
                throw new InvalidOperationException( "AllowTransparency property cannot be set to false on a StyleableWindow" );

            return true;
        }

        /// <summary>
        /// Shared pattern for the handlers below: ignore args not sent by our own WindowControl,
        /// mark the original handled, raise the window's routed event with fresh args, and run the
        /// default action only if no listener handled that copy.
        /// </summary>
        protected virtual void OnHeaderMouseLeftButtonClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            // The fresh args use the primary mouse device with timestamp 0 and the named button;
            // nothing from the original args other than the fact of the click is carried over.
            MouseButtonEventArgs args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
            args.RoutedEvent = StyleableWindow.HeaderMouseLeftButtonClickedEvent;
            args.Source = this;
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            // A maximized window is not dragged at once: OnMaximizedHeaderDrag is subscribed and
            // restores and drags the window only after the header moves past the system drag
            // threshold.
            if( this.WindowState == System.Windows.WindowState.Maximized )
            {
                _windowControl.HeaderDragDelta += OnMaximizedHeaderDrag;
            }
            else
                this.DragMove();
        }

        /// <summary>
        /// A default double-click on the header toggles between maximized and normal through
        /// MaximizeNormal, which does nothing unless ResizeMode allows resizing.
        /// </summary>
        protected virtual void OnHeaderMouseLeftButtonDoubleClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            MouseButtonEventArgs args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
            args.RoutedEvent = StyleableWindow.HeaderMouseLeftButtonDoubleClickedEvent;
            args.Source = this;
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            MaximizeNormal();
        }

        /// <summary>
        /// A default right-click on the header opens the system menu at the cursor position.
        /// </summary>
        protected virtual void OnHeaderMouseRightButtonClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            MouseButtonEventArgs args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Right );
            args.RoutedEvent = StyleableWindow.HeaderMouseRightButtonClickedEvent;
            args.Source = this;
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            ShowSystemMenu( e, false );
        }

        /// <summary>
        /// A default click on the icon opens the system menu anchored below the icon rather than at
        /// the cursor.
        /// </summary>
        protected virtual void OnHeaderIconClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            MouseButtonEventArgs args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
            args.RoutedEvent = StyleableWindow.HeaderIconClickedEvent;
            args.Source = this;
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            ShowSystemMenu( e, true );
        }

        /// <summary>
        /// A default double-click on the icon closes the window.
        /// </summary>
        protected virtual void OnHeaderIconDoubleClicked( MouseButtonEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            MouseButtonEventArgs args = new MouseButtonEventArgs( Mouse.PrimaryDevice, 0, MouseButton.Left );
            args.RoutedEvent = StyleableWindow.HeaderIconDoubleClickedEvent;
            args.Source = this;
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            this.Close();
        }

        /// <summary>
        /// Same pattern as the header handlers, with plain RoutedEventArgs; the default action
        /// closes the window.
        /// </summary>
        protected virtual void OnCloseButtonClicked( RoutedEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            RoutedEventArgs args = new RoutedEventArgs( StyleableWindow.CloseButtonClickedEvent, this );
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            this.Close();
        }

        /// <summary>
        /// The default action toggles maximized and normal through MaximizeNormal, so a window
        /// whose ResizeMode forbids resizing stays as it is.
        /// </summary>
        protected virtual void OnMaximizeButtonClicked( RoutedEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            RoutedEventArgs args = new RoutedEventArgs( StyleableWindow.MaximizeButtonClickedEvent, this );
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            MaximizeNormal();
        }

        /// <summary>
        /// The default action toggles minimized through MinimizeNormal, which has no ResizeMode
        /// check.
        /// </summary>
        protected virtual void OnMinimizeButtonClicked( RoutedEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            RoutedEventArgs args = new RoutedEventArgs( StyleableWindow.MinimizeButtonClickedEvent, this );
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            MinimizeNormal();
        }

        /// <summary>
        /// The thumb id and both change amounts are copied into new args; the copy raised on this
        /// window is what ResizeWindow receives.
        /// </summary>
        protected virtual void OnWindowResize( WindowResizeDragEventArgs e )
        {
            if( !IsCurrentWindow( e.OriginalSource ) )
                return;

            e.Handled = true;

            WindowResizeDragEventArgs args = new WindowResizeDragEventArgs( e.ThumbID, e.HorizontalChange, e.VerticalChange );
            args.RoutedEvent = StyleableWindow.WindowResizeThumbDragEvent;
            args.Source = this;
            RaiseEvent( args );

            if( args.Handled == true )
                return;

            ResizeWindow( args );
        }

        /// <summary>
        /// True only when the sender equals _windowControl, so the same routed events bubbling up
        /// from any other element, such as another WindowControl deeper in the content, are
        /// ignored. While _windowControl is null, any non-null source gives false.
        /// </summary>
        private bool IsCurrentWindow( object windowtoTest )
        {
            return ( object.Equals( _windowControl, windowtoTest ) );
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself either when the window is no longer maximized
        /// or once the drag starts, so it acts at most once per subscription.
        /// </summary>
        private void OnMaximizedHeaderDrag( object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e )
        {
            if( this.WindowState != System.Windows.WindowState.Maximized )
            {
                _windowControl.HeaderDragDelta -= OnMaximizedHeaderDrag;
                return;
            }

            // Small moves below the system minimum drag distance on both axes are ignored, so a
            // plain click on a maximized header does not restore the window.
            if( Math.Abs( e.HorizontalChange ) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs( e.VerticalChange ) > SystemParameters.MinimumVerticalDragDistance )
            {
                _windowControl.HeaderDragDelta -= OnMaximizedHeaderDrag;
                // The cursor is read in window coordinates first, then mapped to screen
                // coordinates while the window is still maximized, since restoring changes the
                // mapping.
                Point cursorPositionInTitlebar = Mouse.GetPosition( this );
                Point cursorPositionInScreen = PointToScreen( cursorPositionInTitlebar );

                this.WindowState = System.Windows.WindowState.Normal;

                // Centers the restored window under the cursor horizontally and keeps the cursor
                // at the same height within the header. With the cursor at screen X 800 and a
                // Width of 600, Left becomes 500; with the cursor 12 units down in the window and
                // a border width of 4, Top becomes the screen Y minus 8.
                this.Left = cursorPositionInScreen.X - ( this.Width / 2 );
                this.Top = cursorPositionInScreen.Y - ( cursorPositionInTitlebar.Y - SystemParameters.ResizeFrameVerticalBorderWidth );

                // Taking capture for this window and releasing it at once removes any capture held
                // by another element, such as the header drag source, before DragMove starts its
                // own move loop.
                CaptureMouse();
                ReleaseMouseCapture();
                this.DragMove();

                // Marks the drag delta handled after the window has been restored and moved.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hands the resize to WindowUtilities together with getters and setters for Left and Top,
        /// so the helper can move the window position as well as change its size.
        /// </summary>
        private void ResizeWindow( WindowResizeDragEventArgs e )
        {
            WindowUtilities.ResizeWindow( e, this, () => this.Left, left => this.Left = left, () => this.Top, top => this.Top = top );
        }

        /// <summary>
        /// Only CanResize or CanResizeWithGrip allow the toggle; Maximized becomes Normal, and any
        /// other state, including Minimized, becomes Maximized.
        /// </summary>
        private void MaximizeNormal()
        {
            if( this.ResizeMode == System.Windows.ResizeMode.CanResize || this.ResizeMode == System.Windows.ResizeMode.CanResizeWithGrip )
                this.WindowState = ( this.WindowState == WindowState.Maximized ) ? WindowState.Normal : WindowState.Maximized;
        }

        /// <summary>
        /// Minimized becomes Normal; any other state, including Maximized, becomes Minimized.
        /// </summary>
        private void MinimizeNormal()
        {
            this.WindowState = ( this.WindowState == WindowState.Minimized ) ? WindowState.Normal : WindowState.Minimized;
        }

        /// <summary>
        /// With bRevert false, GetSystemMenu returns a handle to the window's system menu, which
        /// the calls below change in place.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "user32.dll", CharSet = CharSet.Ansi, SetLastError = false )]
        private static extern IntPtr GetSystemMenu( [InAttribute()] IntPtr hWnd,
                                                     [InAttribute()] [MarshalAs( UnmanagedType.Bool )] bool bRevert );

        /// <summary>
        /// Shows the menu at screen coordinates; with the return-command flag it yields the chosen
        /// item id, or zero when the menu is dismissed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "user32.dll", CharSet = CharSet.Ansi, SetLastError = false )]
        private static extern int TrackPopupMenu( [InAttribute()] IntPtr hMenu,
                                                   int wFlags,
                                                   int x,
                                                   int y,
                                                   [InAttribute()] int nReserved,
                                                   [InAttribute()] IntPtr hwnd,
                                                   ref RECT lprc );

        /// <summary>
        /// Enables or disables one menu item by its command id.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "user32.dll", CharSet = CharSet.Ansi, SetLastError = false )]
        private static extern int EnableMenuItem( [InAttribute()] IntPtr hMenu,
                                                   int wIDEnableItem,
                                                   int wEnable );

        /// <summary>
        /// ShowSystemMenu passes 0 for wByPos, so the item is looked up by command id rather than
        /// by position.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "user32.dll", CharSet = CharSet.Ansi, SetLastError = false )]
        private static extern int SetMenuDefaultItem( [InAttribute()] IntPtr hMenu,
                                                   int wIDEnableItem,
                                                   int wByPos );

        /// <summary>
        /// Posts without waiting, so the chosen command is handled after ShowSystemMenu has
        /// returned.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "user32.dll", CharSet = CharSet.Ansi, SetLastError = false )]
        private static extern bool PostMessage( [InAttribute()] IntPtr hWnd, [InAttribute()] int Msg, [InAttribute()] IntPtr wParam, [InAttribute()] IntPtr lParam );

        /// <summary>
        /// Gets the window handle, chooses where the menu appears, sets item states to match
        /// WindowState and shows the menu. The choice is then posted back to the window as a
        /// SystemCommand message for normal processing.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        private void ShowSystemMenu( MouseButtonEventArgs e, bool clickedIcon )
        {
            var LHandle = new WindowInteropHelper( this );

            // For an icon click, the point is the window's top-left corner shifted right by the
            // left window and border thickness and down by the header height plus the top border;
            // otherwise it is the click position mapped to the screen.
            var LCursorPosition = clickedIcon
                                    ? new Point( this.Left + _windowControl.WindowThickness.Left + _windowControl.WindowBorderThickness.Left, this.Top + _windowControl.GetHeaderHeight() + _windowControl.WindowBorderThickness.Top )
                                    : this.PointToScreen( e.GetPosition( this ) );

            var hSysMenu = GetSystemMenu( LHandle.Handle, false );

            // When maximized, only Restore is enabled among these four items; otherwise Restore is
            // disabled and Maximize, Move and Size are enabled.
            EnableMenuItem( hSysMenu, SystemMenuItem_Restore, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Enabled : SystemMenuItem_Disabled );
            EnableMenuItem( hSysMenu, SystemMenuItem_Maximize, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
            EnableMenuItem( hSysMenu, SystemMenuItem_Move, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );
            EnableMenuItem( hSysMenu, SystemMenuItem_Size, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Disabled : SystemMenuItem_Enabled );

            // The default item is Restore when maximized and Maximize otherwise; the 0 makes the
            // id a command id, not a position.
            SetMenuDefaultItem( hSysMenu, ( this.WindowState == WindowState.Maximized ) ? SystemMenuItem_Restore : SystemMenuItem_Maximize, 0 );

            // An empty rectangle, passed by reference because the declared signature requires one.
            RECT LRectangle = new RECT();
            var LRetCmd = TrackPopupMenu( hSysMenu, SystemMenuReturnCommand,
                            ( int )LCursorPosition.X, ( int )LCursorPosition.Y, 0, LHandle.Handle, ref LRectangle );
            // The returned command id is posted as wParam, so choosing an item such as Move or
            // Restore is carried out by the window's own system command handling.
            PostMessage( LHandle.Handle, SystemCommand, new IntPtr( LRetCmd ), IntPtr.Zero );
        }
        #endregion
    }
}
