/*
 * Turns delimiter-separated text into token items and keeps three views of the same content in
 * sync: the Text property, the SelectedItems collection, and a single-paragraph document in the
 * templated RichTextBox where each token is an embedded TokenItem control. Each change path first
 * turns its source into a list of SegmentInfo entries, each either plain text or a token item. It
 * then trims the list and, on some paths, resolves text pieces into items, before pushing the list
 * to the other views through UpdateFromSegments or its parts. Counter flags around each internal
 * write make the matching change handler return early, so an update never feeds back into itself.
 * While the user types, the text segment under the caret filters the Items shown in a popup
 * drop-down, and a keyboard or mouse pick replaces that segment with the highlighted item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// The rich text box, popup and drop-down scroll viewer are looked up by these names in
  /// OnApplyTemplate. When no rich text box part exists, the content paragraph is kept in
  /// _richContent, so Text and SelectedItems still stay in sync.
  /// </summary>
  [TemplatePart( Name = PART_RichTextBox, Type = typeof( System.Windows.Controls.RichTextBox ) )]
  [TemplatePart( Name = PART_Popup, Type = typeof( System.Windows.Controls.Primitives.Popup ) )]
  [TemplatePart( Name = PART_DropDownScrollViewer, Type = typeof( System.Windows.Controls.ScrollViewer ) )]
  public class TokenizedTextBox : Xceed.Wpf.Toolkit.Primitives.Selector
  {
    #region Constants

    private const string PART_RichTextBox = "PART_RichTextBox";
    private const string PART_Popup = "PART_Popup";
    private const string PART_DropDownScrollViewer = "PART_DropDownScrollViewer";

    #endregion //Constants

    #region Static Fields

    /// <summary>
    /// Resource key of the template applied to a token when neither TokenItemTemplate nor
    /// ItemTemplate is set. ConvertSegmentsToRichText uses it through a resource reference.
    /// </summary>
    private static readonly ComponentResourceKey DefaultTokenItemTemplateKey = new ComponentResourceKey( typeof( TokenizedTextBox ), "DefaultTokenItemTemplate" );

    #endregion //Static Fields

    #region Fields

    /// <summary>
    /// Template parts found in OnApplyTemplate. The rich text box's event handlers and command
    /// bindings are removed before the field is replaced by a new template.
    /// </summary>
    private RichTextBox _richTextBox;
    private Popup _dropDownPopup;
    private ScrollViewer _dropDownScrollViewer;

    /// <summary>
    /// Re-entrancy counters. Each internal setter raises its counter around its write, and the
    /// matching change handler returns while it is above zero. SetTextInternal guards
    /// OnTextValueChanged, SetSelectedItems guards HandleSelectedItemCollectionChanged,
    /// SetRichContent guards _richTextBox_TextChanged, and SetIsDropDownOpenInternal guards
    /// OnIsDropDownOpenChanged. Counters rather than bools keep nested calls correct.
    /// </summary>
    private int _updateTextFlag;
    private int _updateSelectionFlag;
    private int _updateRichTextBoxFlag;
    private int _updateDropDownVisibilityFlag;

    /// <summary>
    /// Set by each user text edit so that the next SelectionChanged of the rich text box does not
    /// close the drop-down that the edit just opened. Any other caret move closes it.
    /// </summary>
    private bool _ignoreNextSelectionChanged;

    /// <summary>
    /// Holds the content paragraph while no rich text box part exists. InitializeRichTextBox moves
    /// it into the box's document and clears this field, and UnInitializeRichTextBox stores the
    /// box's paragraph back here.
    /// </summary>
    private Paragraph _richContent;

    /// <summary>
    /// Trimmed text of the plain-text segment under the caret, or null when the caret is on no text
    /// segment. Every suggestion check filters Items against it, and null suggests nothing.
    /// </summary>
    private string _caretText;

    /// <summary>
    /// The drop-down item that Enter, Tab or a click would insert. UpdateDropDownContent resets it
    /// to the first suggested item, and the arrow keys and pointer highlight requests move it.
    /// </summary>
    private object _highlightedItem;

    #endregion //Fields

    #region Properties

    #region Text

    public string Text
    {
      get
      {
        return ( string )GetValue( TextProperty );
      }
      set
      {
        SetValue( TextProperty, value );
      }
    }

    /// <summary>
    /// Binds two-way by default and pushes to the source on LostFocus. The control writes this
    /// property itself through SetTextInternal, which uses SetCurrentValue so a binding on it
    /// survives.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        "Text",
        typeof( string ),
        typeof( TokenizedTextBox ),
        new FrameworkPropertyMetadata( default( string ), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextValueChanged, OnCoerceTextValue, true, UpdateSourceTrigger.LostFocus ) );

    private static void OnTextValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnTextValueChanged( ( string )e.OldValue, ( string )e.NewValue );
    }

    /// <summary>
    /// Rebuilds everything from a Text value set from outside. The text is split into raw text
    /// segments and each piece that matches an item becomes a token. The result then updates the
    /// selection, the rich content and IsValid. TrimSegments is not called, so the delimiters stay
    /// as text segments between the tokens. A null value clears the selection and the document and
    /// leaves IsValid true.
    /// </summary>
    protected virtual void OnTextValueChanged( string oldValue, string newValue )
    {
      if( _updateTextFlag > 0 )
        return;

      // Example: "a;b" splits into "a" and ";b". If both match items, ResolveTextSegments turns
      // them into token a, the text ";" and token b.
      List<SegmentInfo> segments = this.ConvertTextToSegments( newValue );
      ResolveTextSegments( segments );

      this.SetSelectedItems( segments );
      this.SetRichContent( this.ConvertSegmentsToRichText( segments ) );
      this.UpdateIsValid( segments );
    }

    private static object OnCoerceTextValue( DependencyObject o, object value )
    {
      return ( ( TokenizedTextBox )o ).OnCoerceTextValue( ( string )value );
    }

    /// <summary>
    /// Returns the value unchanged; derived classes may override it to normalize Text before it is
    /// stored.
    /// </summary>
    protected virtual string OnCoerceTextValue( string value )
    {
      return value;
    }

    #endregion //Text

    #region IsDropDownOpen

    public bool IsDropDownOpen
    {
      get
      {
        return ( bool )GetValue( IsDropDownOpenProperty );
      }
      set
      {
        SetValue( IsDropDownOpenProperty, value );
      }
    }

    /// <summary>
    /// Changes IsDropDownOpen without the refresh that OnIsDropDownOpenChanged runs. Callers that
    /// open the drop-down, such as SetCaretText, have already updated its content and do the
    /// positioning themselves.
    /// </summary>
    private void SetIsDropDownOpenInternal( bool value )
    {
      _updateDropDownVisibilityFlag++;
      try
      {
        SetCurrentValue( IsDropDownOpenProperty, value );
      }
      finally
      {
        _updateDropDownVisibilityFlag--;
      }
    }

    public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
        "IsDropDownOpen",
        typeof( bool ),
        typeof( TokenizedTextBox ),
        new UIPropertyMetadata( false, OnIsDropDownOpenChanged ) );

    private static void OnIsDropDownOpenChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnIsDropDownOpenChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Runs only when IsDropDownOpen is changed from outside, for example by a binding or a toggle
    /// in the template. Opening recomputes which items match the caret text, places the popup at
    /// the caret and scrolls the highlighted item into view. Closing needs no work.
    /// </summary>
    protected virtual void OnIsDropDownOpenChanged( bool oldValue, bool newValue )
    {
      if( _updateDropDownVisibilityFlag > 0 )
        return;

      if( newValue )
      {
        UpdateDropDownContent();
        UpdateDropDownPosition();

        BringHiglightedItemIntoView();
      }
    }

    #endregion //IsDropDownOpen

    #region MaxDropDownHeight

    public double MaxDropDownHeight
    {
      get
      {
        return ( double )GetValue( MaxDropDownHeightProperty );
      }
      set
      {
        SetValue( MaxDropDownHeightProperty, value );
      }
    }

    /// <summary>
    /// Default height is 130. The change hook below does nothing in this class.
    /// </summary>
    public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register(
        "MaxDropDownHeight",
        typeof( double ),
        typeof( TokenizedTextBox ),
        new UIPropertyMetadata( 130.0, OnMaxDropDownHeightChanged ) );

    private static void OnMaxDropDownHeightChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnMaxDropDownHeightChanged( ( double )e.OldValue, ( double )e.NewValue );
    }

    protected virtual void OnMaxDropDownHeightChanged( double oldValue, double newValue )
    {
    }

    #endregion //MaxDropDownHeight

    #region TokenDelimiter

    public char TokenDelimiter
    {
      get
      {
        return ( char )GetValue( TokenDelimiterProperty );
      }
      set
      {
        SetValue( TokenDelimiterProperty, value );
      }
    }

    /// <summary>
    /// Default is ';'. SplitText, TrimText and TrimSegments read it on each call. The change hook
    /// is empty, so content already in the control is not re-split when the delimiter changes.
    /// </summary>
    public static readonly DependencyProperty TokenDelimiterProperty = DependencyProperty.Register(
        "TokenDelimiter",
        typeof( char ),
        typeof( TokenizedTextBox ),
        new PropertyMetadata( ';', OnTokenDelimiterValueChanged ) );

    private static void OnTokenDelimiterValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnTokenDelimiterValueChanged( ( char )e.OldValue, ( char )e.NewValue );
    }

    protected virtual void OnTokenDelimiterValueChanged( char oldValue, char newValue )
    {
    }

    #endregion //TokenDelimiter

    #region TokenItemTemplate

    public DataTemplate TokenItemTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( TokenItemTemplateProperty );
      }
      set
      {
        SetValue( TokenItemTemplateProperty, value );
      }
    }

    /// <summary>
    /// Read only when ConvertSegmentsToRichText builds token controls. It takes precedence over
    /// ItemTemplate, and tokens that already exist keep the template they were built with.
    /// </summary>
    public static readonly DependencyProperty TokenItemTemplateProperty = DependencyProperty.Register(
        "TokenItemTemplate",
        typeof( DataTemplate ),
        typeof( TokenizedTextBox ),
        new UIPropertyMetadata( null, OnTokenItemTemplateValueChanged ) );

    private static void OnTokenItemTemplateValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnTokenItemTemplateValueChanged( ( DataTemplate )e.OldValue, ( DataTemplate )e.NewValue );
    }

    protected virtual void OnTokenItemTemplateValueChanged( DataTemplate oldValue, DataTemplate newValue )
    {
    }

    #endregion //TokenItemTemplate

    #region TokenDisplayMemberPath

    public string TokenDisplayMemberPath
    {
      get
      {
        return ( string )GetValue( TokenDisplayMemberPathProperty );
      }
      set
      {
        SetValue( TokenDisplayMemberPathProperty, value );
      }
    }

    /// <summary>
    /// Path used to get a token's display value and, through GetTextFromItem, the text matched
    /// against typed input. When it is null, the base DisplayMemberPath is used.
    /// </summary>
    public static readonly DependencyProperty TokenDisplayMemberPathProperty = DependencyProperty.Register(
        "TokenDisplayMemberPath",
        typeof( string ),
        typeof( TokenizedTextBox ),
        new UIPropertyMetadata( null, OnTokenDisplayMemberPathValueChanged ) );

    private static void OnTokenDisplayMemberPathValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnTokenDisplayMemberPathValueChanged( ( string )e.OldValue, ( string )e.NewValue );
    }

    protected virtual void OnTokenDisplayMemberPathValueChanged( string oldValue, string newValue )
    {
    }

    #endregion //TokenDisplayMemberPath

    #region TokenItemContainerStyle

    public Style TokenItemContainerStyle
    {
      get
      {
        return ( Style )GetValue( TokenItemContainerStyleProperty );
      }
      set
      {
        SetValue( TokenItemContainerStyleProperty, value );
      }
    }

    /// <summary>
    /// Applied to each TokenItem when it is created; tokens that already exist keep their style.
    /// </summary>
    public static readonly DependencyProperty TokenItemContainerStyleProperty = DependencyProperty.Register(
        "TokenItemContainerStyle",
        typeof( Style ),
        typeof( TokenizedTextBox ),
        new UIPropertyMetadata( null, OnTokenItemContainerStyleValueChanged ) );

    private static void OnTokenItemContainerStyleValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnTokenItemContainerStyleValueChanged( ( Style )e.OldValue, ( Style )e.NewValue );
    }

    protected virtual void OnTokenItemContainerStyleValueChanged( Style oldValue, Style newValue )
    {
    }

    #endregion //TokenItemContainerStyle

    #region AllowInvalidValues

    public bool AllowInvalidValues
    {
      get
      {
        return ( bool )GetValue( AllowInvalidValuesProperty );
      }
      set
      {
        SetValue( AllowInvalidValuesProperty, value );
      }
    }

    /// <summary>
    /// When true, a text piece that matches no item still becomes a token whose item is the trimmed
    /// string itself. When false, that piece stays as plain text and makes IsValid false.
    /// </summary>
    public static readonly DependencyProperty AllowInvalidValuesProperty = DependencyProperty.Register(
        "AllowInvalidValues",
        typeof( bool ),
        typeof( TokenizedTextBox ),
        new PropertyMetadata( false, OnAllowInvalidValuesValueChanged ) );

    private static void OnAllowInvalidValuesValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnAllowInvalidValuesValueChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    protected virtual void OnAllowInvalidValuesValueChanged( bool oldValue, bool newValue )
    {
    }

    #endregion //AllowInvalidValues

    #region AllowDuplicateValues

    public bool AllowDuplicateValues
    {
      get
      {
        return ( bool )GetValue( AllowDuplicateValuesProperty );
      }
      set
      {
        SetValue( AllowDuplicateValuesProperty, value );
      }
    }

    /// <summary>
    /// Default is true. When false, ResolveTextSegments skips items already present as tokens, and
    /// GetSuggestItemForText hides already selected items from the drop-down.
    /// </summary>
    public static readonly DependencyProperty AllowDuplicateValuesProperty = DependencyProperty.Register(
        "AllowDuplicateValues",
        typeof( bool ),
        typeof( TokenizedTextBox ),
        new PropertyMetadata( true, OnAllowDuplicateValuesValueChanged ) );

    private static void OnAllowDuplicateValuesValueChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      TokenizedTextBox target = o as TokenizedTextBox;
      if( target != null )
        target.OnAllowDuplicateValuesValueChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    protected virtual void OnAllowDuplicateValuesValueChanged( bool oldValue, bool newValue )
    {
    }

    #endregion //AllowDuplicateValues

    #region IsValid

    /// <summary>
    /// True when no non-blank plain-text segment is left, meaning all typed text became tokens. The
    /// control sets it through SetIsValidInternal, which uses SetCurrentValue so a binding on it
    /// survives.
    /// </summary>
    public bool IsValid
    {
      get
      {
        return ( bool )GetValue( IsValidProperty );
      }
      set
      {
        SetValue( IsValidProperty, value );
      }
    }

    internal void SetIsValidInternal( bool isValid )
    {
      this.SetCurrentValue( TokenizedTextBox.IsValidProperty, isValid );
    }

    public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(
        "IsValid",
        typeof( bool ),
        typeof( TokenizedTextBox ),
        new PropertyMetadata( true ) );

    #endregion //IsValid

    #region SearchMemberPaths

    public string SearchMemberPaths
    {
      get
      {
        return ( string )GetValue( SearchMemberPathsProperty );
      }
      set
      {
        SetValue( SearchMemberPathsProperty, value );
      }
    }

    /// <summary>
    /// Comma-separated property paths whose string values are searched for the caret text, for
    /// example "Name, Code". When null, only the item's text from GetTextFromItem is searched.
    /// </summary>
    public static readonly DependencyProperty SearchMemberPathsProperty =
        DependencyProperty.Register(
            "SearchMemberPaths",
            typeof( string ),
            typeof( TokenizedTextBox ),
            new PropertyMetadata( null ) );

    #endregion //SearchMemberPaths

    #region RichContent

    /// <summary>
    /// The content paragraph, taken from the first block of the rich text box document when the box
    /// exists and from the cache otherwise. Only the first block is read; this relies on the
    /// paragraph and line break commands being disabled in InitializeRichTextBox.
    /// </summary>
    private Paragraph RichContent
    {
      get
      {
        if( _richTextBox != null )
        {
          if( _richTextBox.Document.Blocks.Count <= 0 )
            return null;

          return _richTextBox.Document.Blocks.FirstBlock as Paragraph;
        }
        else
          return _richContent;
      }
    }

    #endregion //RichContent

    #endregion //Properties

    #region Events

    /// <summary>
    /// Optional hooks that let the host supply an item's text, find the item for a typed text, or
    /// decide whether an item is suggested. When a handler leaves its result null, the built-in
    /// matching is used instead.
    /// </summary>
    public event EventHandler<QueryTextFromItemEventArgs> QueryTextFromItem;
    public event EventHandler<QueryItemFromTextEventArgs> QueryItemFromText;
    public event EventHandler<QuerySuggestItemForTextEventArgs> QuerySuggestItemForText;

    #endregion //Events

    #region Constructors

    /// <summary>
    /// Makes the default style lookup use this type, so the theme's TokenizedTextBox style and
    /// template apply.
    /// </summary>
    static TokenizedTextBox()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( TokenizedTextBox ), new FrameworkPropertyMetadata( typeof( TokenizedTextBox ) ) );
    }

    #endregion //Constructors

    #region Base Class Overrides

    protected override void OnSelectedItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      base.OnSelectedItemsCollectionChanged( sender, e );
      this.HandleSelectedItemCollectionChanged( e );
    }

    protected override void OnSelectedItemsOverrideChanged( IList oldValue, IList newValue )
    {
      base.OnSelectedItemsOverrideChanged( oldValue, newValue );
      this.HandleSelectedItemCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
    }

    /// <summary>
    /// Rebuilds the content when SelectedItems changes from outside. Add appends a token for each
    /// new item to the current content. Remove drops the first token holding each removed item,
    /// compared by reference. Replace swaps a single token in place. Any other action rebuilds the
    /// content from SelectedItems alone, which discards typed text. The result is then trimmed and
    /// pushed to all views.
    /// </summary>
    private void HandleSelectedItemCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      if( _updateSelectionFlag > 0 )
        return;

      List<SegmentInfo> segments = null;
      switch( e.Action )
      {
        case NotifyCollectionChangedAction.Add:

          // New tokens go after the existing content. With no content yet, the list starts empty.
          segments = this.RichContent != null ? this.ConvertRichContentToSegments( this.RichContent ) : new List<SegmentInfo>();
          foreach( object newItem in e.NewItems )
            segments.Add( new TokenSegmentInfo( newItem ) );

          break;

        case NotifyCollectionChangedAction.Remove:
          {
            segments = this.RichContent != null ? this.ConvertRichContentToSegments( this.RichContent ) : new List<SegmentInfo>();
            foreach( object oldItem in e.OldItems )
            {
              // Only the first matching token is removed for each old item, so with duplicates
              // allowed, other tokens for the same item stay.
              SegmentInfo segment = segments.FirstOrDefault( s => ( !s.IsTextSegment ) && ( s.TokenItem == oldItem ) );
              if( segment != null )
                segments.Remove( segment );
            }
            break;
          }

        case NotifyCollectionChangedAction.Replace:

          segments = this.RichContent != null ? this.ConvertRichContentToSegments( this.RichContent ) : new List<SegmentInfo>();
          // Only a one-for-one replacement is mapped onto a token. Other Replace events still
          // re-trim and re-sync the current content unchanged.
          if( ( e.NewItems != null ) && ( e.NewItems.Count == 1 ) && ( e.OldItems != null ) && ( e.OldItems.Count == 1 ) )
          {
            int segmentIndex = segments.FindIndex( s => ( !s.IsTextSegment ) && ( s.TokenItem == e.OldItems[ 0 ] ) );
            if( segmentIndex >= 0 )
            {
              object newItem = e.NewItems[ 0 ];
              segments[ segmentIndex ] = new TokenSegmentInfo( newItem );
            }
          }

          break;

        default:

          // Reset, Move and a replaced SelectedItems collection all rebuild the content from the
          // selection in its own order.
          segments = new List<SegmentInfo>( SelectedItems.Cast<object>().Select( item => ( SegmentInfo )new TokenSegmentInfo( item ) ) );

          break;
      }

      // Trimming drops blank text and puts "; " after each segment, so the rebuilt Text reads like
      // "a; b; ".
      TrimSegments( segments );
      UpdateFromSegments( segments );
    }

    #endregion //Base Class Overrides

    #region ItemContainerGenerator Overrides

    /// <summary>
    /// Drop-down entries are TokenizedTextBoxItem containers; their highlight and selection
    /// requests bubble to the popup handlers added in OnApplyTemplate.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new TokenizedTextBoxItem();
    }

    /// <summary>
    /// Containers created after filtering, for example while the popup scrolls, get the same
    /// visibility and highlight that UpdateDropDownContent gives to containers that already exist.
    /// </summary>
    protected override void PrepareContainerForItemOverride( DependencyObject element, object item )
    {
      base.PrepareContainerForItemOverride( element, item );

      UIElement container = element as UIElement;
      if( container != null )
      {
        bool suggestItemForText = this.GetSuggestItemForText( item, _caretText );
        container.Visibility = suggestItemForText ? Visibility.Visible : Visibility.Collapsed;

        TokenizedTextBoxItem tokenContainer = element as TokenizedTextBoxItem;
        if( tokenContainer != null )
        {
          int index = base.ItemContainerGenerator.IndexFromContainer( tokenContainer );
          tokenContainer.SetIsHighlighted( item == _highlightedItem );
        }
      }
    }

    /// <summary>
    /// Resets the visibility and highlight this control set, so a recycled container does not carry
    /// them to another item.
    /// </summary>
    protected override void ClearContainerForItemOverride( DependencyObject element, object item )
    {
      base.ClearContainerForItemOverride( element, item );

      UIElement container = element as UIElement;
      if( container != null )
      {
        container.ClearValue( UIElement.VisibilityProperty );

        TokenizedTextBoxItem tokenContainer = element as TokenizedTextBoxItem;
        if( tokenContainer != null )
          tokenContainer.SetIsHighlighted( false );
      }
    }

    #endregion //ItemContainerGenerator Overrides

    #region Template Overriddes

    /// <summary>
    /// Rewires each template part. The old rich text box is detached first, which saves its
    /// paragraph to _richContent, and the new box then takes that paragraph. The popup's routed
    /// handlers are moved from the old popup to the new one.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( _richTextBox != null )
        this.UnInitializeRichTextBox();

      _richTextBox = this.GetTemplateChild( PART_RichTextBox ) as RichTextBox;
      if( _richTextBox != null )
        this.InitializeRichTextBox();

      if( _dropDownPopup != null )
      {
        // Handlers are registered on the popup because the item containers live in the popup's
        // tree, and their requests bubble up to it.
        _dropDownPopup.RemoveHandler( TokenizedTextBoxItem.RequestHighlightEvent, new RoutedEventHandler( this.OnTokenziedTextBoxItemRequestHighlight ) );
        _dropDownPopup.RemoveHandler( TokenizedTextBoxItem.RequestSelectionEvent, new RoutedEventHandler( this.OnTokenziedTextBoxItemRequestSelection ) );
      }
      _dropDownPopup = this.GetTemplateChild( PART_Popup ) as Popup;
      if( _dropDownPopup != null )
      {
        _dropDownPopup.AddHandler( TokenizedTextBoxItem.RequestHighlightEvent, new RoutedEventHandler( this.OnTokenziedTextBoxItemRequestHighlight ) );
        _dropDownPopup.AddHandler( TokenizedTextBoxItem.RequestSelectionEvent, new RoutedEventHandler( this.OnTokenziedTextBoxItemRequestSelection ) );
      }

      _dropDownScrollViewer = this.GetTemplateChild( PART_DropDownScrollViewer ) as ScrollViewer;
    }

    #region RichTextBox

    /// <summary>
    /// Makes the rich text box act as a token editor. Embedded TokenItem controls are kept
    /// interactive, undo is turned off, and the box's own command bindings are cleared. Formatting
    /// and paragraph commands are then disabled, and cut, copy and paste are sent to this control's
    /// text-only versions.
    /// </summary>
    private void InitializeRichTextBox()
    {
      _richTextBox.IsDocumentEnabled = true;
      // Clearing first removes any bindings left from an earlier initialization before the new
      // ones are added.
      _richTextBox.CommandBindings.Clear();
      _richTextBox.IsUndoEnabled = false;

      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.AlignCenter, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.AlignJustify, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.AlignLeft, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.AlignRight, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.CorrectSpellingError, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.DecreaseFontSize, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.DecreaseIndentation, null, CannotExecuteCommand ) );
      // Blocking line and paragraph breaks keeps the document to one paragraph, which RichContent
      // and the segment conversions require.
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.EnterLineBreak, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.EnterParagraphBreak, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.IgnoreSpellingError, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.IncreaseFontSize, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.IncreaseIndentation, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.ToggleBold, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.ToggleBullets, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.ToggleItalic, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.ToggleNumbering, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.ToggleSubscript, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.ToggleSuperscript, null, CannotExecuteCommand ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( EditingCommands.ToggleUnderline, null, CannotExecuteCommand ) );

      // Custom handlers are needed because the standard rich text clipboard data would carry the
      // embedded TokenItem controls. These handlers write and read plain text, with each token
      // written as its item text.
      _richTextBox.CommandBindings.Add( new CommandBinding( ApplicationCommands.Copy, OnExecuteCutCopyPaste, OnCanExecuteCutCopyPaste ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( ApplicationCommands.Cut, OnExecuteCutCopyPaste, OnCanExecuteCutCopyPaste ) );
      _richTextBox.CommandBindings.Add( new CommandBinding( ApplicationCommands.Paste, OnExecuteCutCopyPaste, OnCanExecuteCutCopyPaste ) );

      // Moves the cached paragraph into the new document; the cache is cleared because RichContent
      // now reads from the box.
      _richTextBox.Document = ( _richContent != null ) ? new FlowDocument( _richContent ) : new FlowDocument();
      _richContent = null;

      _richTextBox.TextChanged += new TextChangedEventHandler( this._richTextBox_TextChanged );
      _richTextBox.SelectionChanged += new RoutedEventHandler( this._richTextBox_SelectionChanged );
      _richTextBox.PreviewKeyDown += new KeyEventHandler( this._richTextBox_PreviewKeyDown );
      _richTextBox.LostFocus += new RoutedEventHandler( this._richTextBox_LostFocus );
    }

    /// <summary>
    /// Detaches the old rich text box and saves its paragraph in _richContent, so content survives
    /// a template change.
    /// </summary>
    private void UnInitializeRichTextBox()
    {
      _richTextBox.TextChanged -= new TextChangedEventHandler( this._richTextBox_TextChanged );
      _richTextBox.SelectionChanged -= new RoutedEventHandler( this._richTextBox_SelectionChanged );
      _richTextBox.PreviewKeyDown -= new KeyEventHandler( this._richTextBox_PreviewKeyDown );
      _richTextBox.LostFocus -= new RoutedEventHandler( this._richTextBox_LostFocus );
      // Only the first block is saved, the same one RichContent reads.
      _richContent = ( _richTextBox.Document.Blocks.Count > 0 ) ? ( _richTextBox.Document.Blocks.FirstBlock as Paragraph ) : null;
      _richTextBox.CommandBindings.Clear();
    }

    /// <summary>
    /// Keyboard navigation applies only while the drop-down is open, so otherwise keys reach the
    /// rich text box. Up and Down move the highlight by one, and PageUp and PageDown move it by a
    /// page.
    /// </summary>
    private void _richTextBox_PreviewKeyDown( object sender, KeyEventArgs e )
    {
      if( this.IsDropDownOpen )
      {
        if( e.Key == Key.Down )
        {
          this.MoveHighlightedContainer( true, false );
          e.Handled = true;
        }
        else if( e.Key == Key.Up )
        {
          this.MoveHighlightedContainer( false, false );
          e.Handled = true;
        }

        if( e.Key == Key.PageDown )
        {
          this.MoveHighlightedContainer( true, true );
          e.Handled = true;
          return;
        }

        if( e.Key == Key.PageUp )
        {
          this.MoveHighlightedContainer( false, true );
          e.Handled = true;
          return;
        }

        // Enter and Tab are marked handled only when an item was inserted. When nothing is
        // highlighted, Tab still moves focus and Enter is not consumed.
        if( ( e.Key == Key.Enter ) || ( e.Key == Key.Tab ) )
        {
          e.Handled = this.ApplyHighlightedItem();
          return;
        }

        if( e.Key == Key.Escape )
        {
          this.SetIsDropDownOpenInternal( false );
          e.Handled = true;
        }
      }
    }

    /// <summary>
    /// On leaving the editor, all typed text is settled. The drop-down closes, the content is
    /// re-read, blank text is trimmed, and every remaining text piece that matches an item becomes
    /// a token. The result is then written back to all views, so Text updates here before its
    /// LostFocus binding pushes to the source.
    /// </summary>
    private void _richTextBox_LostFocus( object sender, RoutedEventArgs e )
    {
      if( _richTextBox == null )
        return;

      this.SetIsDropDownOpenInternal( false );

      List<SegmentInfo> segments = this.ConvertRichContentToSegments( this.RichContent );
      this.TrimSegments( segments );
      this.ResolveTextSegments( segments );
      this.UpdateFromSegments( segments );
    }

    /// <summary>
    /// Closes the drop-down on caret moves unless this event directly follows a text edit, which
    /// sets the flag. The flag is cleared either way, so only one event is skipped.
    /// </summary>
    private void _richTextBox_SelectionChanged( object sender, RoutedEventArgs e )
    {
      if( !_ignoreNextSelectionChanged )
        this.SetIsDropDownOpenInternal( false );

      _ignoreNextSelectionChanged = false;
    }

    /// <summary>
    /// Handles user typing. The content is re-read with the caret's segment index, and Text,
    /// SelectedItems and IsValid are updated. The document is not rebuilt, so typed text stays as
    /// plain runs until it is resolved on focus loss or by picking an item. Writes made by
    /// SetRichContent are skipped through the flag.
    /// </summary>
    private void _richTextBox_TextChanged( object sender, TextChangedEventArgs e )
    {
      if( _updateRichTextBoxFlag > 0 )
        return;

      RichTextBox richTextBox = _richTextBox as RichTextBox;
      if( richTextBox == null )
        return;

      // Set before the updates below so that the caret move caused by this same edit does not
      // close the drop-down opened by SetCaretText.
      _ignoreNextSelectionChanged = true;

      int caretIndex;
      List<SegmentInfo> allSegments = this.ConvertRichContentToSegments( this.RichContent, _richTextBox.CaretPosition, out caretIndex );

      // Text is rebuilt from the segments with SetTextInternal, so OnTextValueChanged does not
      // re-parse it and replace the document being edited.
      this.SetTextInternal( this.ConvertSegmentsToText( allSegments ) );
      this.SetSelectedItems( allSegments );
      this.UpdateIsValid( allSegments );

      // Only a plain-text segment under the caret drives suggestions. A caret beside a token, or
      // none found, passes null, which closes the drop-down.
      if( caretIndex >= 0 )
      {
        SegmentInfo caretSegment = allSegments[ caretIndex ];
        this.SetCaretText( caretSegment.IsTextSegment ? caretSegment.Text : null );
      }
      else
        this.SetCaretText( null );
    }

    /// <summary>
    /// Shared CanExecute handler that marks a command unavailable and handled, so the rich text
    /// box's built-in formatting never runs.
    /// </summary>
    private static void CannotExecuteCommand( object sender, CanExecuteRoutedEventArgs args )
    {
      args.CanExecute = false;
      args.Handled = true;
    }

    /// <summary>
    /// Static because the bindings are shared handlers. The owning control is found through
    /// TemplatedParent, and the call goes on only when the sender is that control's current rich
    /// text box.
    /// </summary>
    private static void OnCanExecuteCutCopyPaste( object sender, CanExecuteRoutedEventArgs args )
    {
      var richTextBox = ( RichTextBox )sender;
      TokenizedTextBox textBox = richTextBox.TemplatedParent as TokenizedTextBox;
      if( ( textBox != null ) && object.ReferenceEquals( textBox._richTextBox, richTextBox ) )
      {
        if( args.Command == ApplicationCommands.Copy )
          textBox.OnCanExecuteCopy( args );
        else if( args.Command == ApplicationCommands.Paste )
          textBox.OnCanExecutePaste( args );
        else if( args.Command == ApplicationCommands.Cut )
          textBox.OnCanExecuteCut( args );
      }
    }

    private static void OnExecuteCutCopyPaste( object sender, ExecutedRoutedEventArgs args )
    {
      var richTextBox = ( RichTextBox )sender;
      TokenizedTextBox textBox = richTextBox.TemplatedParent as TokenizedTextBox;
      if( ( textBox != null ) && object.ReferenceEquals( textBox._richTextBox, richTextBox ) )
      {
        if( args.Command == ApplicationCommands.Copy )
          textBox.OnExecuteCopy( args );
        else if( args.Command == ApplicationCommands.Paste )
          textBox.OnExecutePaste( args );
        else if( args.Command == ApplicationCommands.Cut )
          textBox.OnExecuteCut( args );
      }
    }

    /// <summary>
    /// Cut needs a non-empty selection in an enabled, editable box; copy needs only an enabled box
    /// and a selection.
    /// </summary>
    private void OnCanExecuteCut( CanExecuteRoutedEventArgs args )
    {
      args.CanExecute = _richTextBox.IsEnabled && !_richTextBox.Selection.IsEmpty && !_richTextBox.IsReadOnly;
      args.Handled = true;
    }

    private void OnCanExecuteCopy( CanExecuteRoutedEventArgs args )
    {
      args.CanExecute = _richTextBox.IsEnabled && !_richTextBox.Selection.IsEmpty;
      args.Handled = true;
    }

    /// <summary>
    /// Paste is enabled when the clipboard yields a non-null string. An empty string still passes
    /// here and is ignored by OnExecutePaste.
    /// </summary>
    private void OnCanExecutePaste( CanExecuteRoutedEventArgs args )
    {
      string clipboardText = Clipboard.GetText();

      args.CanExecute = _richTextBox.IsEnabled && !_richTextBox.IsReadOnly && ( clipboardText != null );
      args.Handled = true;
    }

    /// <summary>
    /// The selection is turned into text before it is deleted, because serializing reads the same
    /// selection. The text then goes to the clipboard.
    /// </summary>
    private void OnExecuteCut( ExecutedRoutedEventArgs args )
    {
      string clipboardText = this.SerializeRichTextBoxSelection();
      _richTextBox.Selection.Text = string.Empty;
      Clipboard.SetText( clipboardText );
      args.Handled = true;
    }

    private void OnExecuteCopy( ExecutedRoutedEventArgs args )
    {
      string clipboardText = this.SerializeRichTextBoxSelection();
      Clipboard.SetText( clipboardText );
      args.Handled = true;
    }

    /// <summary>
    /// Inserts clipboard text as plain text at the caret, replacing any selection first. The text
    /// is never turned into tokens here; the TextChanged handler re-parses it like typed input.
    /// </summary>
    private void OnExecutePaste( ExecutedRoutedEventArgs args )
    {
      string clipboardText = Clipboard.GetText();
      if( string.IsNullOrEmpty(clipboardText) )
      {
        args.Handled = true;
        return;
      }

      if( !_richTextBox.Selection.IsEmpty )
        _richTextBox.Selection.Text = "";

      TextPointer tp = _richTextBox.CaretPosition;
      // The caret can sit where text cannot be inserted, for example next to an embedded token.
      // The code tries the next insertion position forward and then one backward.
      if( ( tp != null ) && !tp.IsAtInsertionPosition )
      {
        tp = tp.GetNextInsertionPosition( LogicalDirection.Forward );
        if( !tp.IsAtInsertionPosition )
          tp = tp.GetNextInsertionPosition( LogicalDirection.Backward );
      }

      // With no usable position, the text goes at the end of the document.
      if( ( tp == null ) || !tp.IsAtInsertionPosition )
        tp = _richTextBox.Document.ContentEnd;

      // Inside a run, the caret is moved past the pasted text. Example: the caret at offset 1 in
      // run "ab", pasting "xyz", gives run "axyzb" with the caret at offset 1 + 3 = 4.
      if( tp.Parent is Run )
      {
        Run run = ( Run )tp.Parent;
        int offset = run.ContentStart.GetOffsetToPosition( tp );
        tp.InsertTextInRun( clipboardText );
        tp = run.ContentStart.GetPositionAtOffset( clipboardText.Length + offset );
        _richTextBox.CaretPosition = tp;
      }
      else
      {
        // Outside a run, the caret is moved only when it was at the paragraph end, so it ends up
        // after the inserted text.
        Paragraph para = tp.Parent as Paragraph;
        bool isAtParagraphEnd = ( para != null ) && ( para.ContentEnd.CompareTo( tp ) == 0 );
        tp.InsertTextInRun( clipboardText );

        if( isAtParagraphEnd )
          _richTextBox.CaretPosition = para.ContentEnd;
      }

      args.Handled = true;
    }

    #endregion //RichTextBox

    #region TokenItem

    /// <summary>
    /// A selection request from a drop-down entry inserts an item only when that entry's item is
    /// the highlighted one. A request from any other entry is ignored.
    /// </summary>
    private void OnTokenziedTextBoxItemRequestSelection( object sender, RoutedEventArgs args )
    {
      var tokenContainer = args.OriginalSource as TokenizedTextBoxItem;
      if( tokenContainer != null )
      {
        object item = this.ItemContainerGenerator.ItemFromContainer( tokenContainer );
        if( item == _highlightedItem )
          this.ApplyHighlightedItem();
      }
    }

    /// <summary>
    /// Moves the highlight to the entry that requested it, clearing the flag on the previous
    /// highlighted entry's container if that container exists.
    /// </summary>
    private void OnTokenziedTextBoxItemRequestHighlight( object sender, RoutedEventArgs args )
    {
      var tokenContainer = args.OriginalSource as TokenizedTextBoxItem;
      if( tokenContainer != null )
      {
        object item = this.ItemContainerGenerator.ItemFromContainer( tokenContainer );
        if( item != null )
        {
          if( _highlightedItem != null )
          {
            TokenizedTextBoxItem container = this.ItemContainerGenerator.ContainerFromItem( _highlightedItem ) as TokenizedTextBoxItem;
            if( container != null )
              container.SetIsHighlighted( false );
          }

          _highlightedItem = item;
          tokenContainer.SetIsHighlighted( true );
        }
      }
    }

    #endregion //TokenItem

    #endregion //Template Overriddes

    #region Event Triggers

    /// <summary>
    /// Asks the QueryItemFromText handler for the item matching a text. It returns null when there
    /// is no handler or the handler sets no item, and GetItemFromText then searches Items.
    /// </summary>
    protected virtual object OnQueryItemFromText( string text )
    {
      if( this.QueryItemFromText != null )
      {
        QueryItemFromTextEventArgs args = new QueryItemFromTextEventArgs( text );
        this.QueryItemFromText( this, args );

        return args.Item;
      }

      return null;
    }

    protected virtual string OnQueryTextFromItem( object item )
    {
      if( this.QueryTextFromItem != null )
      {
        QueryTextFromItemEventArgs args = new QueryTextFromItemEventArgs( item );
        this.QueryTextFromItem( this, args );

        return args.Text;
      }

      return null;
    }

    /// <summary>
    /// Returns false for null text. Otherwise it returns the handler's decision, where null means
    /// no handler or no decision, and GetSuggestItemForText then falls back to its own text search.
    /// </summary>
    protected virtual bool? OnQuerySuggestItemForText( object item, string text )
    {
      if( text == null )
        return false;

      if( this.QuerySuggestItemForText != null )
      {
        QuerySuggestItemForTextEventArgs args = new QuerySuggestItemForTextEventArgs( item, text );
        this.QuerySuggestItemForText( this, args );

        return args.SuggestItem;
      }

      return null;
    }

    #endregion //Event Triggers

    #region Methods

    #region Conversion

    /// <summary>
    /// Joins each segment's text, using GetTextFromItem for tokens. A token with no text adds
    /// nothing. Example: token Apple, text "; ", token Pear gives "Apple; Pear" plus the trailing
    /// "; " that TrimSegments added.
    /// </summary>
    private string ConvertSegmentsToText( List<SegmentInfo> segments )
    {
      if( segments == null )
        return null;

      StringBuilder builder = new StringBuilder();
      foreach( SegmentInfo seg in segments )
      {
        string segmentText = seg.IsTextSegment ? seg.Text : this.GetTextFromItem( seg.TokenItem );
        if( segmentText != null )
          builder.Append( segmentText );
      }

      return builder.ToString();
    }

    /// <summary>
    /// Builds the document paragraph: each text segment becomes a Run, and each token becomes a
    /// TokenItem inside an InlineUIContainer. The TokenItem's UserItem holds the segment's item, so
    /// ConvertRichContentToSegments can read it back.
    /// </summary>
    private Paragraph ConvertSegmentsToRichText( List<SegmentInfo> segments )
    {
      if( segments == null )
        return null;

      Paragraph paragraph = new Paragraph();

      foreach( SegmentInfo seg in segments )
      {
        if( seg.IsTextSegment )
          paragraph.Inlines.Add( new Run( seg.Text ) );
        else
        {
          InlineUIContainer container = new InlineUIContainer();
          TokenItem item = new TokenItem();
          item.UserItem = seg.TokenItem;
          item.DataContext = seg.TokenItem;
          item.Content = seg.TokenItem;

          // A token is marked valid only when its item is in Items. Strings accepted through
          // AllowInvalidValues, and items returned by QueryItemFromText that are not in Items, are
          // marked invalid.
          item.SetIsValidInternal( this.Items.Contains( seg.TokenItem ) );

          if( this.TokenItemContainerStyle != null )
            item.Style = this.TokenItemContainerStyle;

          // Template order: TokenItemTemplate, then ItemTemplate, then the default resource
          // template. Only with the default template is the content replaced by the item's display
          // member value.
          DataTemplate itemTemplate = this.TokenItemTemplate ?? this.ItemTemplate;
          if( itemTemplate != null )
            item.ContentTemplate = itemTemplate;
          else if( item.ContentTemplate == null )
          {
            item.SetResourceReference( TokenItem.ContentTemplateProperty, DefaultTokenItemTemplateKey );
            item.Content = this.GetDisplayMemberValue( seg.TokenItem );
          }

          container.Child = item;
          container.BaselineAlignment = BaselineAlignment.Bottom;
          paragraph.Inlines.Add( container );
        }
      }

      return paragraph;
    }

    /// <summary>
    /// Splits the text at each delimiter and drops empty pieces; every piece stays plain text for
    /// ResolveTextSegments. Returns null for null text.
    /// </summary>
    private List<SegmentInfo> ConvertTextToSegments( string text )
    {
      if( text == null )
        return null;

      return this.SplitText( text ).Where( s => s.Length > 0 ).Select( s => ( SegmentInfo )new TextSegmentInfo( s ) ).ToList();
    }

    private List<SegmentInfo> ConvertRichContentToSegments( Paragraph document )
    {
      int caretIndex;
      return this.ConvertRichContentToSegments( document, null, out caretIndex );
    }

    /// <summary>
    /// Reads the paragraph back into segments. Consecutive runs are joined and split at delimiters,
    /// and each embedded TokenItem becomes a token segment. When a caret position in a run is
    /// given, the index of the segment holding it is returned; otherwise -1 is returned.
    /// </summary>
    private List<SegmentInfo> ConvertRichContentToSegments( Paragraph document, TextPointer caretPosition, out int caretSegmentIndex )
    {
      caretSegmentIndex = -1;
      if( document == null )
        return null;

      Paragraph paragraph = document;

      List<SegmentInfo> segments = new List<SegmentInfo>();

      Run caretRun = ( caretPosition != null ) ? ( caretPosition.Parent as Run ) : null;
      int caretIndex = -1;
      int caretTextOffset = -1;

      StringBuilder text = new StringBuilder();
      // Flushes the text gathered so far into text segments and maps the caret's offset within
      // that text to a segment index. An empty buffer still adds one empty text segment, because
      // splitting an empty string gives one empty part. Trimming removes such segments later.
      Action processTextSegment = () =>
      {
        int localCaretIndex;
        string[] strings = this.SplitText( text.ToString(), caretTextOffset, out localCaretIndex );
        if( localCaretIndex >= 0 )
          caretIndex = segments.Count + localCaretIndex;

        foreach( string textPart in strings )
          segments.Add( new TextSegmentInfo( textPart ) );
        caretTextOffset = -1;
        text = new StringBuilder();
      };

      foreach( Inline inline in paragraph.Inlines )
      {
        Run run = inline as Run;
        InlineUIContainer uiContainer = inline as InlineUIContainer;

        if( run != null )
        {
          // The caret offset is counted from the start of all text gathered since the last token.
          // Example: runs "ab" and "c;d" with the caret after "c" give offset 2 + 1 = 3.
          if(run == caretRun)
            caretTextOffset = text.Length + run.ContentStart.GetOffsetToPosition( caretPosition );
          text.Append( run.Text );
        }
        else if( uiContainer != null )
        {
          // Text before a token is flushed first so segment order matches document order.
          processTextSegment();

          TokenItem tokenItem = uiContainer.Child as TokenItem;
          if( tokenItem != null )
            segments.Add( new TokenSegmentInfo( tokenItem.UserItem ) );
        }
      }

      // Flushes any text after the last token.
      processTextSegment();

      caretSegmentIndex = caretIndex;
      return segments;
    }

    #endregion //Conversion

    /// <summary>
    /// Cleans the segment list in place. Text segments that trim to nothing are removed, and the
    /// others are trimmed of delimiters and whitespace. Then a "; " segment, using the current
    /// delimiter, is inserted after every segment. Example: token a, " ; ", token b becomes token
    /// a, token b, and then a, "; ", b, "; ".
    /// </summary>
    private void TrimSegments( List<SegmentInfo> segments )
    {
      if( segments == null )
        return;

      for( int i = 0; i < segments.Count; i++ )
      {
        SegmentInfo segment = segments[ i ];
        if( segment.IsTextSegment )
        {
          string text = this.TrimText( segment.Text );
          if( text.Length == 0 )
          {
            segments.RemoveAt( i );
            i--;
          }
          else if( text != segment.Text )
            segments[ i ] = new TextSegmentInfo( text );
        }
      }

      // The index advances by two to step over each inserted separator, so every original segment,
      // the last one included, gets one after it.
      for( int i = 0; i < segments.Count; i++, i++ )
        segments.Insert( i + 1, new TextSegmentInfo( this.TokenDelimiter.ToString() + " " ) );
    }

    /// <summary>
    /// Replaces each text segment whose trimmed text matches an item, or any non-blank text when
    /// AllowInvalidValues is true, with a token. The untrimmed text around the token is kept as
    /// separate text segments. When duplicates are not allowed, items already present as tokens or
    /// resolved earlier in the list are skipped and stay as text.
    /// </summary>
    private void ResolveTextSegments( List<SegmentInfo> segments )
    {
      if( segments == null )
        return;

      HashSet<object> usedTokenItems = null;
      // Seeded with the tokens already present, so typed text cannot duplicate an item that is
      // already a token either.
      if( !this.AllowDuplicateValues )
        usedTokenItems = new HashSet<object>( segments.Where( s => !s.IsTextSegment ).Select( s => s.TokenItem ) );

      for( int i = 0; i < segments.Count; i++ )
      {
        SegmentInfo segment = segments[ i ];
        if( segment.IsTextSegment )
        {
          string text = this.TrimText( segment.Text );
          if( !string.IsNullOrEmpty( text ) )
          {
            object item = GetItemFromText( text );

            object itemOrText = null;
            if( item != null )
              itemOrText = item;
            else if( this.AllowInvalidValues )
              itemOrText = text;

            if( itemOrText != null )
            {
              if( !this.AllowDuplicateValues )
              {
                if( usedTokenItems.Contains( itemOrText ) )
                  itemOrText = null;
                else
                  usedTokenItems.Add( itemOrText );
              }

              if( itemOrText != null )
              {
                segments[ i ] = new TokenSegmentInfo( itemOrText );
                // The trimmed text starts at the first character that is neither whitespace nor
                // the delimiter, so its first occurrence is exactly where trimming began. Example:
                // "; apple " gives index 2, text before "; " and text after " ", so the list
                // becomes "; ", token apple, " ".
                int index = segment.Text.IndexOf( text );

                string textBefore = segment.Text.Substring( 0, index );
                string textAfter = segment.Text.Substring( index + text.Length );

                if( textBefore.Length > 0 )
                {
                  segments.Insert( i, new TextSegmentInfo( textBefore ) );
                  i++;
                }

                if( textAfter.Length > 0 )
                {
                  segments.Insert( i + 1, new TextSegmentInfo( textAfter ) );
                  i++;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Splits as the overload below does and also finds which piece holds a character offset.
    /// Pieces are counted until their total length reaches the offset. Example: "a;b;c" splits into
    /// "a", ";b" and ";c"; offset 3 reaches total 3 at the second piece, so the index is 1. An
    /// offset at a piece's end belongs to that piece.
    /// </summary>
    private string[] SplitText( string text, int caretTextOffset, out int caretStringIndex )
    {
      string[] strings = this.SplitText( text );
      caretStringIndex = -1;

      if( caretTextOffset >= 0 )
      {
        int totalLength = 0;
        foreach( string sp in strings )
        {
          caretStringIndex++;
          totalLength += sp.Length;

          if( totalLength >= caretTextOffset )
            break;
        }
      }

      return strings;
    }

    /// <summary>
    /// Splits at the delimiter and puts the delimiter back at the start of every piece but the
    /// first. Joining the pieces gives the input back exactly, which keeps the caret offsets in the
    /// overload above valid. Example: "a;;b" gives "a", ";" and ";b".
    /// </summary>
    private string[] SplitText( string text )
    {
      if( text == null )
        throw new ArgumentNullException( "text" );

      string[] parts = text.Split( new char[] { this.TokenDelimiter } );
      for( int i = 0; i < parts.Length; i++ )
        parts[ i ] = ( i == 0 ) ? parts[ i ] : ( this.TokenDelimiter.ToString() + parts[ i ] );

      return parts;
    }

    /// <summary>
    /// Trims delimiters and whitespace repeatedly until nothing changes, because each trim can
    /// expose the other kind. Example: " ;a; " loses its spaces on the first pass to give ";a;",
    /// and the second pass gives "a".
    /// </summary>
    private string TrimText( string text )
    {
      if( text == null )
        throw new ArgumentNullException( "text" );

      while( true )
      {
        string oldText = text;
        text = text.Trim( new char[] { this.TokenDelimiter } );
        text = text.Trim();

        if( oldText == text )
          break;
      }

      return text;
    }

    /// <summary>
    /// Writes one segment list to every view: document, Text, SelectedItems and IsValid. Each
    /// setter is guarded, so no handler reacts to these writes.
    /// </summary>
    private void UpdateFromSegments( List<SegmentInfo> segments )
    {
      string text = ConvertSegmentsToText( segments );
      Paragraph richtext = ConvertSegmentsToRichText( segments );

      this.SetRichContent( richtext );
      this.SetTextInternal( text );
      this.SetSelectedItems( segments );

      this.UpdateIsValid( segments );
    }

    /// <summary>
    /// Replaces the document content while TextChanged is suppressed. It also clears the caret
    /// text, which closes the drop-down, because the caret no longer sits in user-typed text.
    /// </summary>
    private void SetRichContent( Paragraph value )
    {
      // The comparison is by reference, so passing back the current paragraph does nothing. A null
      // value when there is no content also does nothing.
      if( this.RichContent == value )
        return;

      _updateRichTextBoxFlag++;
      try
      {
        this.SetCaretText( null );

        if( _richTextBox != null )
        {
          _richTextBox.Document = ( value != null ) ? new FlowDocument( value ) : new FlowDocument();
          _richTextBox.CaretPosition = _richTextBox.Document.ContentEnd; //Workaround a bug in wpf... CaretPosition begin incorrectly set
        }
        else
          _richContent = value;
      }
      finally
      {
        _updateRichTextBoxFlag--;
      }
    }

    /// <summary>
    /// Sets Text without triggering the re-parse in OnTextValueChanged.
    /// </summary>
    private void SetTextInternal( string text )
    {
      _updateTextFlag++;
      try
      {
        SetCurrentValue( TextProperty, text );
      }
      finally
      {
        _updateTextFlag--;
      }
    }

    /// <summary>
    /// Pushes the token items, in document order and including duplicates, to the base selection.
    /// Changes it raises while the counter is up are ignored by
    /// HandleSelectedItemCollectionChanged, so the content is not rebuilt from them.
    /// </summary>
    private void SetSelectedItems( List<SegmentInfo> segments )
    {
      _updateSelectionFlag++;
      try
      {
        List<object> items;
        if( segments == null )
          items = new List<object>( 0 );
        else
          items = segments.Where( s => !s.IsTextSegment ).Select( s => s.TokenItem ).ToList();

        this.UpdateSelectedItems( items );
      }
      finally
      {
        _updateSelectionFlag--;
      }
    }

    /// <summary>
    /// Stores the trimmed caret text and refilters the drop-down against it. The drop-down is
    /// opened only when at least one item matches, and closed otherwise, with null text matching
    /// nothing.
    /// </summary>
    private void SetCaretText( string text )
    {
      if( text != null )
        text = TrimText( text );

      _caretText = text;

      var shouldShowDropDown = this.UpdateDropDownContent();

      this.SetIsDropDownOpenInternal( shouldShowDropDown );
      if( shouldShowDropDown )
      {
        this.UpdateDropDownPosition();
        this.BringHiglightedItemIntoView();
      }
    }

    /// <summary>
    /// The QueryItemFromText handler decides first. Otherwise the first non-null item in Items
    /// whose text equals the given text, ignoring case under the invariant culture, is returned.
    /// Example: "APPLE" matches an item whose text is "apple".
    /// </summary>
    private object GetItemFromText( string text )
    {
      if( text == null )
        return null;

      object item = this.OnQueryItemFromText( text );

      if( item == null )
      {
        foreach( object i in this.Items )
        {
          if( i != null )
          {
            string itemText = GetTextFromItem( i );
            if( string.Equals( itemText, text, StringComparison.InvariantCultureIgnoreCase ) )
            {
              item = i;
              break;
            }
          }
        }
      }

      return item;
    }

    /// <summary>
    /// Decides whether an item appears in the drop-down for the given text. The handler's answer
    /// wins. Otherwise items already selected are hidden when duplicates are not allowed, blank
    /// text matches nothing, and an item matches when any of its search values contains the text,
    /// ignoring case. Example: "pl" matches "Apple".
    /// </summary>
    private bool GetSuggestItemForText( object item, string text )
    {
      if( text == null )
        return false;

      bool? suggestPopupItem = this.OnQuerySuggestItemForText( item, text );
      if( suggestPopupItem == null )
      {
        if( !this.AllowDuplicateValues && this.SelectedItems.Contains( item ) )
          return false;

        text = text.Trim();
        if( string.IsNullOrEmpty( text ) )
          return false;

        string[] texts = this.GetItemSearchValuesText( item );
        suggestPopupItem = texts.Where( sv => sv != null ).Any( sv => sv.ToUpper().Contains( text.ToUpper() ) );
      }

      return suggestPopupItem.GetValueOrDefault();
    }

    /// <summary>
    /// With no search paths, the only search value is the item's own text. Otherwise it returns one
    /// value per path, read as a string. A null item, or a value that is not a string, leaves that
    /// entry null, and the caller skips null entries.
    /// </summary>
    private string[] GetItemSearchValuesText( object item )
    {
      string[] paths = this.GetSearchMemberPaths();
      if( paths == null )
        return new string[] { this.GetTextFromItem( item ) };

      string[] values = new string[ paths.Length ];
      if( item != null )
      {
        for( int i = 0; i < paths.Length; i++ )
          values[ i ] = this.GetPathValue( item, paths[ i ] ) as string;
      }

      return values;
    }

    /// <summary>
    /// Splits the comma list and trims each path. Example: "Name, Code" gives "Name" and "Code".
    /// </summary>
    private string[] GetSearchMemberPaths()
    {
      string pathsText = this.SearchMemberPaths;
      if( pathsText == null )
        return null;

      string[] paths = pathsText.Split( new char[] { ',' } );
      return paths.Select( p => p.Trim() ).ToArray();
    }

    /// <summary>
    /// The QueryTextFromItem handler decides first. Otherwise the display member value is used when
    /// it is a string, else null.
    /// </summary>
    private string GetTextFromItem( object item )
    {
      string text = this.OnQueryTextFromItem( item );

      if( text == null )
        text = this.GetDisplayMemberValue( item ) as string;

      return text;
    }

    /// <summary>
    /// Reads TokenDisplayMemberPath, or the base DisplayMemberPath when it is null. When that
    /// yields null, the item itself is used if it is a string, so plain string items show as
    /// themselves.
    /// </summary>
    private object GetDisplayMemberValue( object item )
    {
      if( item == null )
        return null;

      string path = this.TokenDisplayMemberPath ?? base.DisplayMemberPath;
      object value = this.GetPathValue( item, path );

      if( value == null )
        value = item as string;

      return value;
    }

    /// <summary>
    /// The control is invalid as soon as one text segment still holds something other than
    /// whitespace and delimiters. Separators such as "; " do not count, and a null list counts as
    /// valid.
    /// </summary>
    private void UpdateIsValid( List<SegmentInfo> segments )
    {
      bool isValid = true;
      if( segments != null )
      {
        foreach( SegmentInfo segment in segments )
        {
          if( ( segment.IsTextSegment ) && ( this.TrimText( segment.Text ).Length > 0 ) )
          {
            isValid = false;
            break;
          }
        }
      }

      this.SetIsValidInternal( isValid );
    }

    /// <summary>
    /// Recomputes which items match the caret text. Containers that exist are shown or collapsed,
    /// and the first match becomes the highlighted item. Returns whether any item matched, which
    /// decides whether the drop-down should be open.
    /// </summary>
    private bool UpdateDropDownContent()
    {
      bool first = false;
      _highlightedItem = null;
      for( int i = 0; i < this.Items.Count; i++ )
      {
        object item = this.Items[ i ];
        UIElement container = this.ItemContainerGenerator.ContainerFromItem( item ) as UIElement;

        // Once a match is found, items that have no container are not tested any more, because the
        // result is already known and they have nothing to show or hide. Items with containers are
        // still tested to set their visibility.
        bool suggestItemForText = ( !first || ( container != null ) ) ? this.GetSuggestItemForText( item, _caretText ) : false;
        first = first || suggestItemForText;

        if( container != null )
          container.Visibility = suggestItemForText ? Visibility.Visible : Visibility.Collapsed;

        if( ( suggestItemForText ) && ( _highlightedItem == null ) )
          _highlightedItem = item;

        TokenizedTextBoxItem tokenContainer = container as TokenizedTextBoxItem;
        if( tokenContainer != null )
          tokenContainer.SetIsHighlighted( _highlightedItem == item );
      }

      return first;
    }

    /// <summary>
    /// Places the popup horizontally at the caret. The offset is this control's visual offset plus
    /// the left edge of the character before the caret, and nothing changes without a popup or rich
    /// text box.
    /// </summary>
    private void UpdateDropDownPosition()
    {
      if( ( _dropDownPopup == null ) || ( _richTextBox == null ) )
        return;

      double offset = 0;
      offset += VisualTreeHelper.GetOffset( this ).X;

      if( _richTextBox.CaretPosition != null )
      {
        Rect rect = _richTextBox.CaretPosition.GetCharacterRect( LogicalDirection.Backward );
        if( !rect.IsEmpty )
          offset += rect.Left;
      }

      _dropDownPopup.HorizontalOffset = offset;
    }

    /// <summary>
    /// Replaces the text segment under the caret with a token for the highlighted item, then trims
    /// the list, rebuilds all views and closes the drop-down. Returns true when the drop-down was
    /// open with an item highlighted, even if the caret segment was not found, which tells the key
    /// handler to consume the key.
    /// </summary>
    private bool ApplyHighlightedItem()
    {
      if( this.IsDropDownOpen && ( _highlightedItem != null ) )
      {
        int caretIndex;
        List<SegmentInfo> segments = this.ConvertRichContentToSegments( this.RichContent, _richTextBox.CaretPosition, out caretIndex );
        if( caretIndex >= 0 )
          segments[caretIndex] = new TokenSegmentInfo( _highlightedItem );

        TrimSegments( segments );
        UpdateFromSegments( segments );
        SetIsDropDownOpenInternal( false );
        return true;
      }

      return false;
    }

    /// <summary>
    /// Moves the highlight from the current item by one step, or by a page, then searches in the
    /// same direction for the nearest item that is visible or would be suggested. The old
    /// container's highlight is cleared first.
    /// </summary>
    private void MoveHighlightedContainer( bool next, bool page )
    {
      if( this.Items.Count == 0 )
        return;

      TokenizedTextBoxItem container = this.ItemContainerGenerator.ContainerFromItem( _highlightedItem ) as TokenizedTextBoxItem;
      if( container != null )
        container.SetIsHighlighted( false );

      // With no highlighted item, IndexOf returns -1, and the search starts from the first item.
      int index = Math.Max( 0, this.Items.IndexOf( _highlightedItem ) );
      int increment = 0;
      // With content scrolling, the viewport height is counted in items, so a page moves one less
      // than the visible count, and at least one. Example: 8 visible items give a step of 7. The
      // index is then clamped to the list bounds.
      if( ( _dropDownScrollViewer != null ) && ( _dropDownScrollViewer.CanContentScroll ) )
        increment = page ? Math.Max( 1, Convert.ToInt32( Math.Floor( _dropDownScrollViewer.ViewportHeight - 1 ) ) ) : 1;

      index += next ? increment : -increment;
      index = Math.Max( 0, Math.Min( index, this.Items.Count - 1 ) );

      // When no visible item is found, _highlightedItem keeps its old value and no container is
      // re-highlighted.
      while( ( index < this.Items.Count ) && ( index >= 0 ) )
      {
        object item = this.Items[ index ];
        UIElement itemContainer = this.ItemContainerGenerator.ContainerFromIndex( index ) as UIElement;

        bool isVisible = ( itemContainer != null ) ? ( itemContainer.Visibility == Visibility.Visible ) : this.GetSuggestItemForText( item, _caretText );

        if( isVisible )
        {
          _highlightedItem = item;
          container = itemContainer as TokenizedTextBoxItem;
          break;
        }

        index += next ? 1 : -1;
      }

      if( container != null )
      {
        container.SetIsHighlighted( true );
        container.BringIntoView();
      }
    }

    /// <summary>
    /// Scrolls the popup to the highlighted item's container, only when the scroll viewer scrolls
    /// by item and the container already exists.
    /// </summary>
    private void BringHiglightedItemIntoView()
    {
      if( ( _dropDownScrollViewer == null ) || ( !_dropDownScrollViewer.CanContentScroll ) || ( _highlightedItem == null ) )
        return;

      FrameworkElement container = this.ItemContainerGenerator.ContainerFromItem( _highlightedItem ) as FrameworkElement;
      if( container != null )
        container.BringIntoView();
    }

    /// <summary>
    /// Turns the selection into plain text for the clipboard. The walk goes from element boundary
    /// to boundary: a run adds its selected text and a token adds its item text. Any partly
    /// selected last run is added after the walk.
    /// </summary>
    private string SerializeRichTextBoxSelection()
    {
      if( ( _richTextBox == null ) || _richTextBox.Selection.IsEmpty )
        return string.Empty;

      TextPointer start = _richTextBox.Selection.Start;
      TextPointer end = _richTextBox.Selection.End;

      if( start.CompareTo( end ) >= 0 )
        return string.Empty;

      StringBuilder builder = new StringBuilder();

      // Only the first run may start partway through; after each step the start is reset, so later
      // runs are read from their beginning.
      TextPointer runstart = ( start.Parent is Run ) ? start : null;
      TextPointer runend = start.GetNextContextPosition( LogicalDirection.Forward );

      while( ( runend != null ) && ( runend.CompareTo( end ) <= 0 ) )
      {
        // Text is added when the walk reaches the end of an element, so each run or token is
        // counted once and only when it ends inside the selection.
        if( runend.GetPointerContext( LogicalDirection.Forward ) == TextPointerContext.ElementEnd )
        {
          Run run = runend.Parent as Run;
          InlineUIContainer uiContainer = runend.Parent as InlineUIContainer;

          if( run != null )
          {
            runstart = runstart ?? run.ContentStart;
            builder.Append( new TextRange( runstart, run.ContentEnd ).Text );
          }
          else if( uiContainer != null )
          {
            TokenItem tokenItem = uiContainer.Child as TokenItem;
            if( tokenItem != null )
            {
              builder.Append( this.GetTextFromItem( tokenItem.UserItem ) ?? string.Empty );
            }
          }
        }

        runstart = null;
        runend = runend.GetNextContextPosition( LogicalDirection.Forward );
      }

      // The walk stopped past the selection end, so the run holding the end is added only up to
      // the end position.
      if( ( runend != null ) && ( runend.CompareTo( end ) > 0 ) )
      {
        Run run = end.Parent as Run;
        if( run != null )
        {
          runstart = runstart ?? run.ContentStart;
          builder.Append( new TextRange( runstart, end ).Text );
        }
      }

      return builder.ToString();
    }

    #endregion //Methods
  }
}
