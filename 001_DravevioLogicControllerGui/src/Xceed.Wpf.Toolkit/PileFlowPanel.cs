/*
 * Lays out child elements as a pile-style flow: one selected element sits full size in the center,
 * and the others are split into a left and a right stack of scaled, offset items. Each stack shows
 * up to FlowItemsCount entries and keeps its overflow in a hidden list. Children are wrapped in
 * PileFlowItem objects when the panel loads, and again whenever visual children change after that.
 * Arrange puts every visible item in the same centered rectangle, and the offsets and scales come
 * from item animations. Move requests from the public methods, mouse clicks and the IScrollInfo
 * members build up in a signed pending-move counter: StartAnimation performs one step, and
 * OnAnimationFinished counts it down and chains the next step until the counter reaches zero.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Documents;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Item indexes are signed positions around the center: the selected item is 0, left-stack items
  /// are negative (the left neighbor is -1), and right-stack items are positive.
  /// </summary>
  public class PileFlowPanel : Panel, IScrollInfo
  {
    /// <summary>
    /// The change callback passes the new element to the adorner. Before Loaded creates the
    /// adorner, the value is only stored, and the Loaded handler attaches it later.
    /// </summary>
    public static readonly DependencyProperty ContentLabelProperty
      = DependencyProperty.Register( "ContentLabel", typeof( FrameworkElement ), typeof( PileFlowPanel ), new PropertyMetadata( null, OnContentLabelChanged ) );

    /// <summary>
    /// Changing this or ContentLabelSize only invalidates arrange. ArrangeOverride then updates the
    /// adorner layer.
    /// </summary>
    public static readonly DependencyProperty ContentLabelOffsetYProperty
      = DependencyProperty.Register( "ContentLabelOffsetY", typeof( double ), typeof( PileFlowPanel ), new PropertyMetadata( 100.0, ContentLabelPropertiesChanged ) );

    public static readonly DependencyProperty ContentLabelSizeProperty
      = DependencyProperty.Register( "ContentLabelSize", typeof( Size ), typeof( PileFlowPanel ), new PropertyMetadata( new Size( 200, 40 ), ContentLabelPropertiesChanged ) );

    /// <summary>
    /// Carries the item that just became selected. It does not derive from EventArgs.
    /// </summary>
    public class PileFlowActivationEventArgs
    {
      private PileFlowItem m_item;
      public PileFlowItem Item
      {
        get
        {
          return m_item;
        }
      }
      public PileFlowActivationEventArgs( PileFlowItem item )
      {
        m_item = item;
      }
    }

    public delegate void PileFlowItemActivatedHandler( object sender, PileFlowActivationEventArgs e );

    public delegate void PileFlowItemDeactivatedHandler( object sender, EventArgs e );

    /// <summary>
    /// Both events are raised with the item as sender, not the panel: the new selection for
    /// activation and the previous one for deactivation.
    /// </summary>
    public event PileFlowItemActivatedHandler PileFlowItemActivated;
    public event PileFlowItemDeactivatedHandler PileFlowItemDeactivated;

    //Flow panel construct
    private const int m_cFlowItemsCount = 6;

    /// <summary>
    /// Reported as the IScrollInfo horizontal offset. InvalidateScroll sets it to m_iDesiredIndex,
    /// and SetHorizontalOffset sets it to the requested value.
    /// </summary>
    private double m_horizontalOffset = 0;

    private ScrollViewer m_scrollViewer = null;

    /// <summary>
    /// Center item, or null when the panel has no items. Many methods dereference it without a
    /// check, so they need at least one item.
    /// </summary>
    internal PileFlowItem m_selectedItem = null;

    /// <summary>
    /// Overflow beyond the visible stacks. Element 0 is the one next to the visible stack:
    /// FillItems pulls from index 0 and trims back into index 0.
    /// </summary>
    private Collection<PileFlowItem> m_leftHiddenItems = new Collection<PileFlowItem>();
    private Collection<PileFlowItem> m_rightHiddenItems = new Collection<PileFlowItem>();
    /// <summary>
    /// Visible stacks, ordered nearest to the center first. MoveRightImpl promotes m_leftItems[0],
    /// and MoveLeftImpl promotes m_rightItems[0].
    /// </summary>
    internal Collection<PileFlowItem> m_leftItems = new Collection<PileFlowItem>();
    internal Collection<PileFlowItem> m_rightItems = new Collection<PileFlowItem>();

    /// <summary>
    /// Maps each child element to its PileFlowItem. InitChild uses it to skip elements that are
    /// already wrapped, and SelectChild uses it to find the clicked item.
    /// </summary>
    private Hashtable m_htItemByChild = new Hashtable();

    /// <summary>
    /// Speed ratio handed to every item animation. DoMove raises it with the number of pending
    /// moves, and StartAnimation lowers it for the final step.
    /// </summary>
    double m_CurrentSpeedRatio = 1;

    /// <summary>
    /// Signed count of moves still to perform, including the one now animating. Negative values are
    /// left moves (the right neighbor comes to the center); positive values are right moves.
    /// </summary>
    int m_iMoves = 0;
    /// <summary>
    /// Child index the selection will reach once all pending moves finish. It is used as the scroll
    /// offset.
    /// </summary>
    int m_iDesiredIndex = 0;

    #region Constructor
    public PileFlowPanel()
    {
      Loaded += new RoutedEventHandler( PileFlowPanel_Loaded );
    }
    #endregion //Constructor

    #region Animation Properties

    /// <summary>
    /// Negative values throw, and zero is accepted. Moves started afterwards use the new value, and
    /// RestartAnimations scales it by the remaining progress.
    /// </summary>
    public double AnimationDuration
    {
      get
      {
        return m_animationDuration;
      }
      set
      {
        if( value != m_animationDuration )
        {
          if( value < 0 )
            throw new ArgumentException( "value" );

          m_animationDuration = value;
        }
      }
    }

    private double m_animationDuration = 1000;

    /// <summary>
    /// Used twice on the final move of a run: StartAnimation divides the speed ratio by one plus
    /// this value, and MoveItem passes it as the deceleration ratio. With 0.6, a speed ratio of 1
    /// becomes 0.625.
    /// </summary>
    public double LastMoveDecelerationRatio
    {
      get
      {
        return m_lastMoveDecelerationRatio;
      }
      set
      {
        if( value != m_lastMoveDecelerationRatio )
        {
          if( value < 0 )
            throw new ArgumentException( "value" );

          m_lastMoveDecelerationRatio = value;
        }
      }
    }

    private double m_lastMoveDecelerationRatio = 0.6;

    #endregion //Animation Properties

    #region Global properties

    /// <summary>
    /// Values below 1 throw. FillItems(true) rebalances both sides. Lowering from 6 to 4 pushes the
    /// two outermost visible items of each side onto the front of its hidden list; raising the
    /// count pulls hidden items out and places them after the last visible item.
    /// </summary>
    public int FlowItemsCount
    {
      get
      {
        return m_flowItemsCount;
      }
      set
      {
        if( value != m_flowItemsCount )
        {
          if( value < 1 )
            throw new ArgumentOutOfRangeException( "FlowCount" );

          m_flowItemsCount = value;
          FillItems( true, AnimationDuration );
        }
      }
    }

    private int m_flowItemsCount = 6;

    public FrameworkElement ContentLabel
    {
      get
      {
        return ( FrameworkElement )this.GetValue( ContentLabelProperty );
      }
      set
      {
        this.SetValue( ContentLabelProperty, value );
      }
    }

    /// <summary>
    /// The property system calls this on every ContentLabel change. A null adorner means Loaded has
    /// not run yet.
    /// </summary>
    static void OnContentLabelChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      PileFlowPanel pileFlowPanel = d as PileFlowPanel;
      if( null != pileFlowPanel )
      {
        if( null != pileFlowPanel.m_adorner )
          pileFlowPanel.m_adorner.Child = e.NewValue as FrameworkElement;
      }
    }

    public double ContentLabelOffsetY
    {
      get
      {
        return ( double )this.GetValue( ContentLabelOffsetYProperty );
      }
      set
      {
        this.SetValue( ContentLabelOffsetYProperty, value );
      }
    }

    static void ContentLabelPropertiesChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      PileFlowPanel pileFlowPanel = d as PileFlowPanel;
      if( null != pileFlowPanel )
      {
        pileFlowPanel.InvalidateArrange();
      }
    }

    public Size ContentLabelSize
    {
      get
      {
        return ( Size )this.GetValue( ContentLabelSizeProperty );
      }
      set
      {
        this.SetValue( ContentLabelSizeProperty, value );
      }
    }

    /// <summary>
    /// Size of an unselected item after scaling. With ItemWidth 200 and FlowItemRatio 70 this is
    /// 140.
    /// </summary>
    public double FlowItemWidth
    {
      get
      {
        return ItemWidth * m_flowItemRatio / 100;
      }
    }

    public double FlowItemHeight
    {
      get
      {
        return ItemHeight * m_flowItemRatio / 100;
      }
    }

    /// <summary>
    /// Percentage scale for unselected items. Negative values throw. A change re-targets every
    /// unselected item through UpdateUnselectedItems.
    /// </summary>
    public double FlowItemRatio
    {
      get
      {
        return m_flowItemRatio;
      }
      set
      {
        if( value != m_flowItemRatio )
        {
          if( value < 0 )
            throw new ArgumentException( "value" );

          m_flowItemRatio = value;
          UpdateUnselectedItems();
        }
      }
    }

    private double m_flowItemRatio = 70;

    public Size ItemSize
    {
      get
      {
        Size itemSize = new Size( ItemWidth, ItemHeight );
        return itemSize;
      }
    }

    /// <summary>
    /// No validation is done. A change re-targets unselected items and re-measures. The scale
    /// transform centers use the width and height at the time InitChild wraps each element.
    /// </summary>
    public double ItemWidth
    {
      get
      {
        return m_itemWidth;
      }
      set
      {
        if( value != m_itemWidth )
        {
          m_itemWidth = value;
          UpdateUnselectedItems();
          InvalidateMeasure();
        }
      }
    }

    private double m_itemWidth = 200;

    public double ItemHeight
    {
      get
      {
        return m_itemHeight;
      }
      set
      {
        if( value != m_itemHeight )
        {
          m_itemHeight = value;
          UpdateUnselectedItems();
          InvalidateMeasure();
        }
      }
    }

    private double m_itemHeight = 200;

    /// <summary>
    /// FlowOffsetX and FlowOffsetY are the per-item step between consecutive stacked items.
    /// CenterOffsetX adds to the gap between the center item and its neighbors (see GetItemOffset).
    /// </summary>
    public double FlowOffsetX
    {
      get
      {
        return m_flowOffsetX;
      }
      set
      {
        if( value != m_flowOffsetX )
        {
          m_flowOffsetX = value;
          UpdateUnselectedItems();
        }
      }
    }

    private double m_flowOffsetX = 20;

    public double FlowOffsetY
    {
      get
      {
        return m_flowOffsetY;
      }
      set
      {
        if( value != m_flowOffsetY )
        {
          m_flowOffsetY = value;
          UpdateUnselectedItems();
        }
      }
    }

    private double m_flowOffsetY = 20;

    public double CenterOffsetX
    {
      get
      {
        return m_centerOffsetX;
      }
      set
      {
        if( value != m_centerOffsetX )
        {
          m_centerOffsetX = value;
          UpdateUnselectedItems();
        }
      }
    }

    private double m_centerOffsetX = 30;

    /// <summary>
    /// Sum of all five item groups. It is stored as the scroll extent width, so each item is one
    /// unit of scroll.
    /// </summary>
    public double ItemsCount
    {
      get
      {
        int iCount = m_leftHiddenItems.Count;
        iCount += m_leftItems.Count;
        iCount += m_rightItems.Count;
        iCount += m_rightHiddenItems.Count;
        iCount += m_selectedItem == null ? 0 : 1;

        return iCount;
      }
    }
    
    /// <summary>
    /// ItemsCount is a double, so this divides as a double before rounding. With 20 items and a
    /// count of 6, 3.33 rounds to 3. With 15 items, 2.5 rounds to 2 under the default to-even
    /// rounding. With fewer than half a flow count of items it is 0, and DoMove ignores a count of
    /// 0.
    /// </summary>
    protected int PageScrollItemsCount
    {
      get
      {
        return ( int )Math.Round(ItemsCount/FlowItemsCount,0);
      }
    }
    #endregion //Global properties

    #region PilePanel RaisePileFlowItemActivated/RaisePileFlowItemDeactivated
    /// <summary>
    /// The bActivated flag keeps activation and deactivation paired, so repeated calls raise
    /// activation once until a deactivation. When no handler is attached, the flag stays false and
    /// the later deactivation is not raised either.
    /// </summary>
    private void RaisePileFlowItemActivated()
    {
      if( null != m_adornerLayer )
        m_adornerLayer.Update( this );

      if( null != PileFlowItemActivated && !bActivated )
      {
        bActivated = true;
        PileFlowItemActivated( m_selectedItem, new PileFlowActivationEventArgs( m_selectedItem ) );
      }
    }

    /// <summary>
    /// Only raised if an activation was raised before. The adorner layer is refreshed in both
    /// methods whether or not an event fires.
    /// </summary>
    private void RaisePileFlowItemDeactivated( PileFlowItem oldSelectedItem )
    {
      if( null != m_adornerLayer )
        m_adornerLayer.Update( this );

      if( bActivated )
      {
        bActivated = false;
        if( null != PileFlowItemDeactivated )
          PileFlowItemDeactivated( oldSelectedItem, EventArgs.Empty );
      }
    }

    #endregion //PilePanel RaisePileFlowItemActivated/RaisePileFlowItemDeactivated

    #region Title Content selection
    /// <summary>
    /// Returns null for an element already in the table, so callers skip duplicates. A new item
    /// starts at index 0, gets its scale transform centered on the item box, and its element is
    /// hooked so that a mouse press selects it.
    /// </summary>
    protected virtual PileFlowItem InitChild( FrameworkElement child )
    {
      if( child == null )
        throw new ArgumentNullException( "child" );

      PileFlowItem item = null;
      if( m_htItemByChild[ child ] == null )
      {
        item = new PileFlowItem( this, child, 0 );
        item.ScaleTransform.CenterY = ItemHeight / 2;
        item.ScaleTransform.CenterX = ItemWidth / 2;
        m_htItemByChild[ child ] = item;
        child.Visibility = Visibility.Visible;
        child.PreviewMouseDown += new MouseButtonEventHandler( child_PreviewMouseDown );
      }
      return item;
    }

    /// <summary>
    /// Moves the center until the item is selected. An item at index -3 needs three right moves.
    /// Index 0 is already selected and does nothing.
    /// </summary>
    public void SelectItem( PileFlowItem item )
    {
      if( null == item )
        throw new ArgumentException( "item" );

      if( item.Index < 0 )
      {
        MoveRight( Math.Abs( item.Index ) );
      }
      else if( item.Index > 0 )
      {
        MoveLeft( Math.Abs( item.Index ) );
      }
    }

    /// <summary>
    /// Does nothing when there is no selection or the child is already selected. For an unknown
    /// child only the scroll offset is refreshed.
    /// </summary>
    public void SelectChild( FrameworkElement child )
    {
      if( null == child )
        throw new ArgumentNullException( "child" );

      if( m_selectedItem != null )
      {
        if( m_selectedItem.Element != child )
        {
          PileFlowItem childItem = m_htItemByChild[ child ] as PileFlowItem;
          if( null != childItem )
          {
            SelectItem( childItem );
          }
          InvalidateScroll();
        }
      }
    }
    #endregion //Title Content selection

    #region public move
    /// <summary>
    /// MoveLeft brings the right neighbor to the center, and MoveRight brings the left neighbor.
    /// </summary>
    public virtual bool MoveLeft()
    {
      return MoveLeft( 1 );
    }

    public virtual bool MoveRight()
    {
      return MoveRight( 1 );
    }

    /// <summary>
    /// A request against pending moves in the opposite direction is passed as reversed. DoMove then
    /// drops those pending moves instead of netting them.
    /// </summary>
    public virtual bool MoveLeft( int itemsCount )
    {
      return MoveLeft( itemsCount, m_iMoves > 0 );
    }

    public virtual bool MoveRight( int itemsCount )
    {
      return MoveRight( itemsCount, m_iMoves < 0 );
    }

    #endregion //public move


    #region arrange original

    /// <summary>
    /// Hidden items are not measured. Visible ones are measured at the item size taken from the
    /// centered rectangle.
    /// </summary>
    protected override Size MeasureOverride( Size availableSize )
    {
      Rect initialRect = GetItemArrangeRect( availableSize.Width, availableSize.Height );

      foreach( PileFlowItem item in m_leftItems )
      {
        item.Element.Measure( new Size( initialRect.Width, initialRect.Height ) );
      }

      foreach( PileFlowItem item in m_rightItems )
      {
        item.Element.Measure( new Size( initialRect.Width, initialRect.Height ) );
      }

      if( m_selectedItem != null )
      {
        m_selectedItem.Element.Measure( new Size( initialRect.Width, initialRect.Height ) );
      }

      return base.MeasureOverride( availableSize );
    }


    /// <summary>
    /// Before Loaded there are no items yet. After that, every visible item gets the same centered
    /// rectangle; their distinct positions come from the animated offsets. Hidden items are
    /// arranged by FillItems when they come into view.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      if( IsLoaded )
      {
        Rect rect = GetItemArrangeRect( finalSize.Width, finalSize.Height );

        ArrangeList( m_leftItems, rect );
        ArrangeList( m_rightItems, rect );

        if( m_selectedItem != null )
        {
          ArrangeItem( m_selectedItem, rect );
        }
      }

      if( null != m_adornerLayer )
        m_adornerLayer.Update( this );
        
      return base.ArrangeOverride( finalSize );
    }

    /// <summary>
    /// Centers an item-sized box. An 800x600 panel with 200x200 items gives the rect (300, 200,
    /// 200, 200). The left and top go negative when the panel is smaller than an item.
    /// </summary>
    private Rect GetItemArrangeRect( double finalSizeWidth, double finalSizeHeight )
    {
      double dLeft = ( finalSizeWidth - m_itemWidth ) / 2;
      double dTop = ( finalSizeHeight - m_itemHeight ) / 2;
      Rect rectNewSize = new Rect( dLeft, dTop, m_itemWidth, m_itemHeight );
      return rectNewSize;
    }

    /// <summary>
    /// A PileFlowCard gets twice the item height. The top stays fixed, so the extra height extends
    /// downward.
    /// </summary>
    private void ArrangeItem( PileFlowItem item, Rect initialRect )
    {
      if( item.Element is PileFlowCard )
      {
        initialRect.Height *= 2;
      }

      item.Element.Arrange( initialRect );
    }

    private void ArrangeList( Collection<PileFlowItem> itemsArray, Rect initialRect )
    {
      foreach( PileFlowItem itemCurrent in itemsArray )
      {
        ArrangeItem( itemCurrent, initialRect );
      }
    }
    #endregion //arrange original

    #region elements aggregation
    /// <summary>
    /// Recomputes target offsets outward from the selected item, using each item's predecessor in
    /// its stack. Visible items animate with a duration of 300, and hidden items move with 0.
    /// </summary>
    private void UpdateUnselectedItems()
    {
      PileFlowItem prevItem = null;
      foreach( PileFlowItem item in m_leftItems )
      {
        double? to_X, to_Y;
        GetItemOffset( prevItem == null ? m_selectedItem : prevItem, -1, out to_X, out to_Y );
        AnimateItem( item, 300, item.Index, to_X, to_Y );
        prevItem = item;
      }

      // prevItem is not advanced in this loop, so every hidden item targets the same spot one step
      // past the last visible item. The right side does the same below.
      foreach( PileFlowItem item in m_leftHiddenItems )
      {
        double? to_X, to_Y;
        GetItemOffset( prevItem, -1, out to_X, out to_Y );
        AnimateItem( item, 0, item.Index, to_X, to_Y );
      }

      //Right
      prevItem = null;
      foreach( PileFlowItem item in m_rightItems )
      {
        double? to_X, to_Y;
        GetItemOffset( prevItem == null ? m_selectedItem : prevItem, 1, out to_X, out to_Y );
        AnimateItem( item, 300, item.Index, to_X, to_Y );
        prevItem = item;
      }

      foreach( PileFlowItem item in m_rightHiddenItems )
      {
        double? to_X, to_Y;
        GetItemOffset( prevItem, 1, out to_X, out to_Y );
        AnimateItem( item, 0, item.Index, to_X, to_Y );
      }

    }

    /// <summary>
    /// Next to the selected item, the center-to-center step is ItemWidth + CenterOffsetX*100/ratio
    /// + (ItemWidth - FlowItemWidth)*100/(2*ratio). With the defaults that is 200 + 42.86 + 42.86 =
    /// 285.71, at the selected item's Y. Further out, each item is FlowOffsetX further along and
    /// FlowOffsetY lower in Y than its predecessor.
    /// </summary>
    private void GetItemOffset( PileFlowItem prevItem, int direction, out double? offsetX, out double? offsetY )
    {
      if( prevItem == m_selectedItem )
      {
        double? selectedOffsetX = m_selectedItem.XAnimation.To;
        double selectedC_to_c_offset = direction * ( ItemWidth +
                    CenterOffsetX * 100 / FlowItemRatio + ( ItemWidth - FlowItemWidth ) * 100 / ( 2 * FlowItemRatio ) );
        offsetX = selectedOffsetX + selectedC_to_c_offset;
        offsetY = m_selectedItem.YAnimation.To;
      }
      else
      {
        double? prevItemOffsetX = prevItem.XAnimation.To;
        double prevItem_h_to_item_h_offset = direction * FlowOffsetX;
        offsetX = prevItemOffsetX + prevItem_h_to_item_h_offset;
        double? prevItemOffsetY = prevItem.YAnimation.To;
        double prevItem_v_to_item_v_offset = FlowOffsetY;
        offsetY = prevItemOffsetY - prevItem_v_to_item_v_offset;
      }
    }

    /// <summary>
    /// Writes the absolute targets into the item's X and Y animations, then starts them with zero
    /// step offsets at the flow scale and the new index.
    /// </summary>
    private void AnimateItem( PileFlowItem item, double duration, int index, double? offsetX, double? offsetY )
    {
      double width_ratio = FlowItemRatio / 100;
      double height_ratio = FlowItemRatio / 100;
      item.XAnimation.To = offsetX;
      item.YAnimation.To = offsetY;
      item.StartItemAnimation( 0, 0, width_ratio, height_ratio, duration, index, m_CurrentSpeedRatio, 0 );
    }

    /// <summary>
    /// Changes speed on running animations without restarting them. Only the first hidden item on
    /// each side is included, since that is the one a step brings into or out of view.
    /// </summary>
    private void SetRatio( double ratio )
    {
      foreach( PileFlowItem item in m_rightItems )
      {
        item.SetSpeedRatio( ratio );
      }

      foreach( PileFlowItem item in m_leftItems )
      {
        item.SetSpeedRatio( ratio );
      }

      m_selectedItem.SetSpeedRatio( ratio );

      if( m_leftHiddenItems.Count > 0 )
      {
        m_leftHiddenItems[ 0 ].SetSpeedRatio( ratio );
      }

      if( m_rightHiddenItems.Count > 0 )
      {
        m_rightHiddenItems[ 0 ].SetSpeedRatio( ratio );
      }
    }

    /// <summary>
    /// Shortens the duration to the part left of the current step. With a duration of 1000 and the
    /// selected item at progress 0.4, animations restart over 600. The deceleration ratio is kept
    /// only while the state is Decelerating.
    /// </summary>
    private void RestartAnimations()
    {
      double lastDecelerationRatio = m_animationState == AnimationState.Decelerating ? LastMoveDecelerationRatio : 0;
      double newDuration = AnimationDuration * ( 1.0 - m_selectedItem.GetAnimationProgress() );
      double currentSpeedRatio = m_CurrentSpeedRatio;

      foreach( PileFlowItem item in m_rightItems )
      {
        item.RestartItemAnimation( newDuration, currentSpeedRatio, lastDecelerationRatio );
      }

      foreach( PileFlowItem item in m_leftItems )
      {
        item.RestartItemAnimation( newDuration, currentSpeedRatio, lastDecelerationRatio );
      }

      m_selectedItem.RestartItemAnimation( newDuration, currentSpeedRatio, lastDecelerationRatio );

      if( m_leftHiddenItems.Count > 0 )
      {
        m_leftHiddenItems[ 0 ].RestartItemAnimation( newDuration, currentSpeedRatio, lastDecelerationRatio );
      }

      if( m_rightHiddenItems.Count > 0 )
      {
        m_rightHiddenItems[ 0 ].RestartItemAnimation( newDuration, currentSpeedRatio, lastDecelerationRatio );
      }
    }

    /// <summary>
    /// Hidden items are not updated here. FillItems calls this only after a flow count change.
    /// </summary>
    private void UpdateItemsZIndexes()
    {
      foreach( PileFlowItem item in m_rightItems )
      {
        item.UpdateZIndex();
      }

      foreach( PileFlowItem item in m_leftItems )
      {
        item.UpdateZIndex();
      }

      if( m_selectedItem != null )
      {
        m_selectedItem.UpdateZIndex();
      }
    }

    #endregion //elements aggregation

    #region MOVE
    /// <summary>
    /// Fails when there is no left item to promote. The animations start before the lists change,
    /// so each item animates from its current index.
    /// </summary>
    private bool MoveRightImpl()
    {
      bool bResult = false;
      if( m_leftItems.Count > 0 )
      {
        for( int i = m_rightItems.Count - 1; i >= 0; i-- )
        {
          PileFlowItem item = m_rightItems[ i ];
          if( null != item )
          {
            MoveItemRight( item, AnimationDuration );
          }
        }

        MoveItemRight( m_selectedItem, AnimationDuration );

        if( m_leftItems.Count > 0 )
        {
          for( int i = 0; i < m_leftItems.Count; i++ )
          {
            PileFlowItem item = m_leftItems[ i ];
            if( null != item )
            {
              MoveItemRight( item, AnimationDuration );
            }
          }

          // The left neighbor becomes selected and the old selection becomes the nearest right
          // item.
          PileFlowItem newSelectedItem = m_leftItems[ 0 ];

          if( null != newSelectedItem )
          {
            m_leftItems.RemoveAt( 0 );
            m_rightItems.Insert( 0, m_selectedItem );
            m_selectedItem = newSelectedItem;
          }
        }
        // The right stack is now one too long and the left one too short. FillItems trims the
        // right and refills the left from hidden items.
        FillItems( false, AnimationDuration );
        bResult = true;
      }

      return bResult;
    }

    /// <summary>
    /// Mirror of MoveRightImpl: fails without a right item, and promotes m_rightItems[0] while the
    /// old selection goes to the front of the left stack.
    /// </summary>
    private bool MoveLeftImpl()
    {
      bool bResult = false;

      if( m_rightItems.Count > 0 )
      {
        for( int i = m_leftItems.Count - 1; i >= 0; i-- )
        {
          PileFlowItem item = m_leftItems[ i ];
          if( null != item )
          {
            MoveItemLeft( item, AnimationDuration );
          }
        }

        MoveItemLeft( m_selectedItem, AnimationDuration );

        for( int i = 0; i < m_rightItems.Count; i++ )
        {
          PileFlowItem item = m_rightItems[ i ];
          if( null != item )
          {
            MoveItemLeft( item, AnimationDuration );
          }
        }

        PileFlowItem newSelectedItem = m_rightItems[ 0 ];

        if( null != newSelectedItem )
        {
          m_rightItems.RemoveAt( 0 );
          m_leftItems.Insert( 0, m_selectedItem );
          m_selectedItem = newSelectedItem;
        }

        FillItems( false, AnimationDuration );
        bResult = true;
      }

      return bResult;
    }

    /// <summary>
    /// Left uses direction -1 and right uses +1. Z-indexes are refreshed only when the flow count
    /// changed.
    /// </summary>
    private void FillItems( bool bFlowCountChanged, double duration )
    {
      //Completing the left items
      FillItems( ref m_leftItems, ref m_leftHiddenItems, -1, bFlowCountChanged, duration );

      //Completing right items
      FillItems( ref m_rightItems, ref m_rightHiddenItems, 1, bFlowCountChanged, duration );

      if( true == bFlowCountChanged )
      {
        UpdateItemsZIndexes();
      }
    }

    /// <summary>
    /// Tops up the visible list from the front of the hidden list, trims any overflow back into the
    /// hidden list's front, and on a flow count change re-targets the remaining hidden items.
    /// </summary>
    private void FillItems( ref Collection<PileFlowItem> itemsList, ref Collection<PileFlowItem> hiddenItemsList, int iDirection, bool bFlowCountChanged, double duration )
    {
      // Only re-targets hidden items when the count changed and the list was not already exactly
      // full.
      bool bCompleteList = ( itemsList.Count == FlowItemsCount ) ? false : bFlowCountChanged;

      while( itemsList.Count < FlowItemsCount && hiddenItemsList.Count > 0 )
      {
        PileFlowItem item = hiddenItemsList[ 0 ];
        if( null != item )
        {
          hiddenItemsList.RemoveAt( 0 );

          // The item is arranged here because ArrangeOverride skips hidden items.
          ArrangeItem( item, GetItemArrangeRect( ActualWidth, ActualHeight ) );

          // On a count change, the new item is placed after the last visible item, or after the
          // selected item if the list is empty. During a move it steps toward the center with the
          // other items.
          if( true == bFlowCountChanged )
          {
            AddItemInternal( item, itemsList.Count > 0 ? itemsList[ itemsList.Count - 1 ] : m_selectedItem, duration, iDirection );
          }
          else
          {
            // The opposite direction of the side moves the item toward the center. On the left
            // side (-1) it moves right, matching the shift in MoveRightImpl.
            MoveItem( item, duration, -iDirection );
          }
          itemsList.Add( item );
        }
        else
        {
          break;
        }
      }

      // The outermost visible item goes to the front of the hidden list, keeping the nearest-first
      // order.
      while( itemsList.Count > FlowItemsCount )
      {
        hiddenItemsList.Insert( 0, itemsList[ itemsList.Count - 1 ] );
        itemsList.RemoveAt( itemsList.Count - 1 );
      }

      if( bCompleteList )
      {
        PileFlowItem refItem = itemsList.Count > 0 ? itemsList[ itemsList.Count - 1 ] : m_selectedItem;
        for( int i = 0; i < hiddenItemsList.Count; i++ )
        {
          AddItemInternal( hiddenItemsList[ i ], refItem, duration, iDirection );
        }
      }
    }

    /// <summary>
    /// Performs one step of the pending moves. When exactly one move remains, the step decelerates:
    /// a speed ratio of 1 becomes 1/1.6 = 0.625 with the default ratio.
    /// </summary>
    private void StartAnimation()
    {

      bool bMoveResult = false;
      //Save the old selected item to be able to send Event on DEACTIVATION.
      PileFlowItem oldSelectedItem = m_selectedItem;

      if( m_iMoves != 0 )
      {
        if( Math.Abs( m_iMoves ) == 1 )
        {
          m_animationState = AnimationState.Decelerating;
          m_CurrentSpeedRatio = m_CurrentSpeedRatio / ( 1f + m_lastMoveDecelerationRatio );
        }
        else
        {
          m_animationState = AnimationState.Started;
        }

        if( m_iMoves < 0 )
        {
          bMoveResult = MoveLeftImpl();
        }
        else
        {
          bMoveResult = MoveRightImpl();
        }

        //If a move has been done, notify the DEActivation.
        if( bMoveResult )
        {
          RaisePileFlowItemDeactivated( oldSelectedItem );
        }
      }

      // An empty side, or no pending moves, leaves the panel idle. OnAnimationFinished then reads
      // Idle as the end of the run.
      if( !bMoveResult )
      {
        m_animationState = AnimationState.Idle;
      }
    }

    /// <summary>
    /// Idle: no step is animating. Started: a step is animating with more to follow. Decelerating:
    /// the final step is animating.
    /// </summary>
    private enum AnimationState
    {
      Idle,
      Started,
      Decelerating
    }

    AnimationState m_animationState = AnimationState.Idle;


    /// <summary>
    /// True between a raised activation and its matching deactivation.
    /// </summary>
    private bool bActivated;

    /// <summary>
    /// Hosts ContentLabel in the panel's adorner layer. Loaded recreates it.
    /// </summary>
    private PieFlowAdorner m_adorner;

    private System.Windows.Documents.AdornerLayer m_adornerLayer;



    /// <summary>
    /// Runs only while a step is animating. Example with m_iMoves = -3: DoMove starts step one;
    /// each finish counts toward zero (-2, then -1, where StartAnimation decelerates); at 0 the
    /// StartAnimation call does nothing, the state stays Idle, and activation is raised.
    /// </summary>
    internal void OnAnimationFinished()
    {
      if( m_animationState != AnimationState.Idle )
      {
        //We need to hide element here in order to avoid
        //SelectItem to raise variations of PilePanelItemActivated
        //and PilePanelItemDesactivated events
        if( m_leftHiddenItems.Count > 0 )
        {
          m_leftHiddenItems[ 0 ].HideElement();
        }

        if( m_rightHiddenItems.Count > 0 )
        {
          m_rightHiddenItems[ 0 ].HideElement();
        }

        m_animationState = AnimationState.Idle;
        if( m_iMoves != 0 )
        {
          if( m_iMoves < 0 )
          {
            m_iMoves++;
          }
          else
          {
            m_iMoves--;
          }

          StartAnimation();
        }

        // A failed next step also lands in Idle, so the current selection is still announced.
        if( m_animationState == AnimationState.Idle || m_iMoves == 0 )
        {
          RaisePileFlowItemActivated();
        }
      }
    }


    /// <summary>
    /// A left move needs at least one right item. Without one, nothing is queued and false is
    /// returned.
    /// </summary>
    private bool MoveLeft( int itemsCount, bool bReversed )
    {
      bool bResult = false;
      if( m_rightItems.Count > 0 )
      {
        bResult = DoMove( itemsCount, bReversed, -1 );
      }
      return bResult;
    }

    private bool MoveRight( int itemsCount, bool bReversed )
    {
      bool bResult = false;
      if( m_leftItems.Count > 0 )
      {
        bResult = DoMove( itemsCount, bReversed, 1 );
      }
      return bResult;
    }

    /// <summary>
    /// Queues itemsCount moves in direction iDirection and returns whether an animation is now
    /// running. A count of 0 or less does nothing.
    /// </summary>
    private bool DoMove( int itemsCount, bool bReversed, int iDirection )
    {
      bool bResult = false;
      if( itemsCount > 0 )
      {
        // A reversed request throws away the opposite pending moves and idles the state, so the
        // new direction starts fresh.
        if( bReversed )
        {
          m_iMoves = 0;
          m_animationState = AnimationState.Idle;
        }
        m_iMoves += itemsCount * iDirection;

        // The speed grows with the backlog. If three moves are pending and the selected item
        // reports progress 0.4, the ratio is 2.6; when reversing at 0.4, one move gives 1 + 0.6 =
        // 1.6.
        if( !bReversed )
        {
          m_CurrentSpeedRatio = Math.Abs( m_iMoves ) - m_selectedItem.GetAnimationProgress();
        }
        else
        {
          m_CurrentSpeedRatio = Math.Abs( m_iMoves ) + ( 1 - m_selectedItem.GetAnimationProgress() );
        }

        if( m_iMoves != 0 )
        {
          // A fresh run only starts from Idle and in the queued direction. A decelerating final
          // step is turned back into a normal step with the remaining time, and otherwise the
          // running animations just get the new speed.
          if( m_animationState == AnimationState.Idle && iDirection * m_iMoves > 0 )
          {
            StartAnimation();
          }
          else if( m_animationState == AnimationState.Decelerating )
          {
            m_animationState = AnimationState.Started;
            RestartAnimations();
          }
          else
          {
            SetRatio( m_CurrentSpeedRatio );
          }

          // m_iMoves still counts the step whose selection swap has already happened, so one move
          // is taken back. Example: with the selection at child 5, MoveLeft(3) makes child 6
          // selected and leaves m_iMoves at -3, giving 6 + 3 - 1 = 8.
          m_iDesiredIndex = InternalChildren.IndexOf( m_selectedItem.Element ) - m_iMoves + ( m_iMoves > 0 ? 1 : -1 );

          bResult = m_animationState != AnimationState.Idle;
        }
      }
      return bResult;
    }

    private void MoveItemRight( PileFlowItem item, double duration )
    {
      MoveItem( item, duration, 1 );
    }

    private void MoveItemLeft( PileFlowItem item, double duration )
    {
      MoveItem( item, duration, -1 );
    }

    /// <summary>
    /// Animates one item a single step in iDirection and gives it the next index. The step offsets
    /// and scale depend on where the item sits relative to that direction.
    /// </summary>
    private void MoveItem( PileFlowItem item, double duration, int iDirection )
    {
      if( null == item )
        throw new ArgumentNullException( "item" );
      if( duration < 0 )
        throw new ArgumentNullException( "duration" );

      int index = item.Index;
      double offsetX = 0;
      double offsetY = 0;
      double scaleX = FlowItemRatio / 100;
      double scaleY = FlowItemRatio / 100;

      // This check comes first because the neighbor case is a subset of the next one. The neighbor
      // on the trailing side jumps the center distance and grows to full scale.
      if( item.Index == -iDirection )
      {
        offsetX = iDirection * ( ItemWidth +
                                CenterOffsetX * 100 / FlowItemRatio + ( ItemWidth - FlowItemWidth ) * 100 / ( 2 * FlowItemRatio ) );
        offsetY = 0;
        scaleX = 1;
        scaleY = 1;
      }
      else if( item.Index * iDirection < 0 )
      {
        offsetX = iDirection * FlowOffsetX;
        offsetY = FlowOffsetY;
        scaleX = FlowItemRatio / 100;
        scaleY = FlowItemRatio / 100;
      }
      else if( item.Index == 0 )
      {
        offsetX = iDirection * ( ItemWidth +
                                CenterOffsetX * 100 / FlowItemRatio + ( ItemWidth - FlowItemWidth ) * 100 / ( 2 * FlowItemRatio ) );
        offsetY = 0;
        scaleX = FlowItemRatio / 100;
        scaleY = FlowItemRatio / 100;
      }
      else if( item.Index * iDirection > 0 )
      {
        offsetX = iDirection * FlowOffsetX;
        offsetY = -FlowOffsetY;
        scaleX = FlowItemRatio / 100;
        scaleY = FlowItemRatio / 100;
      }

      index += iDirection;

      double lastDecelerationRatio = m_animationState == AnimationState.Decelerating ? LastMoveDecelerationRatio : 0;
      item.StartItemAnimation( offsetX, offsetY, scaleX, scaleY, duration, index, m_CurrentSpeedRatio, lastDecelerationRatio );
    }

    /// <summary>
    /// Places a new or hidden item one position past prevItem, then refreshes the scroll extent and
    /// offset. It needs a selected item.
    /// </summary>
    private void AddItemInternal( PileFlowItem item, PileFlowItem prevItem, double duration, int iDirection )
    {
      int index = prevItem.Index + iDirection;
      double? to_X, to_Y;
      GetItemOffset( prevItem, iDirection, out to_X, out to_Y );
      AnimateItem( item, duration, index, to_X, to_Y );
      m_extentWidth = ItemsCount;
      m_iDesiredIndex = InternalChildren.IndexOf( m_selectedItem.Element );
      InvalidateScroll();
    }
    
    /// <summary>
    /// Tells the ScrollViewer, if any, to re-read extent and offset.
    /// </summary>
    private void InvalidateScroll()
    {
      m_horizontalOffset = m_iDesiredIndex;
      if( m_scrollViewer != null )
      {
        m_scrollViewer.InvalidateScrollInfo();
      }
    }
    #endregion //MOVE

    #region Parent / Children relationship
    /// <summary>
    /// Before Loaded, the Loaded handler builds the items from all children at once. A replaced
    /// child is handled as a removal followed by an addition.
    /// </summary>
    protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
    {
      if( IsLoaded )
      {
        bool bVisualChildrenChanged = false;
        if( null != visualRemoved )
        {
          bVisualChildrenChanged = true;
          RemoveChild( visualRemoved as FrameworkElement );
        }
        if( null != visualAdded )
        {
          bVisualChildrenChanged = true;
          AddChild( visualAdded as FrameworkElement );
        }

        if( bVisualChildrenChanged && ( m_scrollViewer != null ) )
        {
          m_extentWidth = ItemsCount;
          m_iDesiredIndex = ( m_selectedItem != null ) ? InternalChildren.IndexOf( m_selectedItem.Element ) : 0;
          InvalidateScroll();
        }
      }

      base.OnVisualChildrenChanged( visualAdded, visualRemoved );
    }

    /// <summary>
    /// Removes the child's item and moves each item after it one step in iDirection to close the
    /// gap, with no animation time.
    /// </summary>
    private bool RemoveChild( Collection<PileFlowItem> itemsArray, UIElement child, int iDirection )
    {
      bool bFound = false;
      for( int i = 0; i < itemsArray.Count; i++ )
      {
        if( itemsArray[ i ].Element == child )
        {
          itemsArray.RemoveAt( i );

          for( ; i < itemsArray.Count; i++ )
          {
            MoveItem( itemsArray[ i ], 0, iDirection );
          }

          bFound = true;
          break;
        }
      }
      return bFound;
    }

    /// <summary>
    /// Searches the hidden list first and then the visible one. The result reports only a match in
    /// the visible list.
    /// </summary>
    private bool RemoveChildFromSide( Collection<PileFlowItem> itemsArray, Collection<PileFlowItem> hiddenItemsArray, UIElement child, int iDirection )
    {
      bool bFound = false;
      if( !RemoveChild( hiddenItemsArray, child, iDirection ) )
      {
        if( RemoveChild( itemsArray, child, iDirection ) )
        {
          bFound = true;
        }
      }
      return bFound;
    }

    private void MoveItemList( Collection<PileFlowItem> itemsArray, int animationDuration, int iDirection )
    {
      for( int i = 0; i < itemsArray.Count; i++ )
      {
        MoveItem( itemsArray[ i ], animationDuration, iDirection );
      }
    }

    /// <summary>
    /// Left items close toward the center with direction +1, and right items with -1. If the
    /// selected item is removed, the nearest left item takes its place, or else the nearest right
    /// one. The FillItems call then refills the shortened stacks from hidden items.
    /// </summary>
    private void RemoveChild( UIElement childRemoved )
    {
      if( null != childRemoved )
      {
        if( !RemoveChildFromSide( m_leftItems, m_leftHiddenItems, childRemoved, 1 ) )
        {
          if( !RemoveChildFromSide( m_rightItems, m_rightHiddenItems, childRemoved, -1 ) )
          {
            if( m_selectedItem != null && m_selectedItem.Element == childRemoved )
            {
              if( m_leftItems.Count > 0 )
              {
                m_selectedItem = m_leftItems[ 0 ];
                MoveItemList( m_leftItems, 0, 1 );
                m_leftItems.RemoveAt( 0 );
              }
              else if( m_rightItems.Count > 0 )
              {
                m_selectedItem = m_rightItems[ 0 ];
                MoveItemList( m_rightItems, 0, -1 );
                m_rightItems.RemoveAt( 0 );
              }
              else
              {
                m_selectedItem = null;
              }
            }
          }
        }

        FillItems( false, 0 );
      }
    }

    /// <summary>
    /// Returns false when InitChild skips an element that is already wrapped. Otherwise the new
    /// item is placed after prevItem, and the items from iIndex on move one step outward to make
    /// room.
    /// </summary>
    private bool InsertChildToList( Collection<PileFlowItem> itemsArray, int iIndex, PileFlowItem prevItem, FrameworkElement childAdded, int iDirection )
    {
      bool bAdded = false;
      PileFlowItem item = InitChild( childAdded );

      if( item != null )
      {
        AddItemInternal( item, prevItem, 0, iDirection );
        for( int i = iIndex; i < itemsArray.Count; i++ )
        {
          MoveItem( itemsArray[ i ], 0, iDirection );
        }

        itemsArray.Insert( iIndex, item );
        bAdded = true;
      }
      return bAdded;
    }

    /// <summary>
    /// Maps the child's position in Children onto the groups in order: left hidden, left visible,
    /// selected, right visible, right hidden. Left groups are stored nearest-first, so their
    /// positions are mirrored.
    /// </summary>
    private void AddChild( FrameworkElement childAdded )
    {
      if( null != childAdded )
      {
        int iChildIndex = Children.IndexOf( childAdded );

        if( iChildIndex >= 0 )
        {
          // Example: with no left hidden items, left items at children 0 to 2 and the selection at
          // child 3, a new child at position 0 gets left index 3 - 0 = 3, the far end. A new child
          // at position 4 goes to right index 0, after the selected item.
          int lastIndex = m_leftHiddenItems.Count;
          // New items only go straight into the left hidden list when the left stack is already
          // full. Otherwise they go into the visible stack, and FillItems trims it.
          if( iChildIndex <= lastIndex && m_leftItems.Count >= FlowItemsCount )
          {
            InsertChildToList( m_leftHiddenItems, lastIndex - iChildIndex, ( m_leftItems.Count > 0 ? m_leftItems[ m_leftItems.Count - 1 ] : m_selectedItem ), childAdded, -1 );
          }
          else
          {
            lastIndex += m_leftItems.Count;
            if( iChildIndex <= lastIndex && m_selectedItem != null )
            {
              int iIndex = lastIndex - iChildIndex;
              InsertChildToList( m_leftItems, iIndex, ( iIndex > 0 ? m_leftItems[ iIndex - 1 ] : m_selectedItem ), childAdded, -1 );
            }
            else
            {
              // While loading with no selection, the first child becomes selected and later
              // children fall into the right-side branches.
              lastIndex++;
              if( iChildIndex < lastIndex && m_selectedItem == null )
              {
                PileFlowItem item = InitChild( childAdded );

                if( item != null )
                {
                  m_selectedItem = item;
                  m_selectedItem.OnZIndexChanged( FlowItemsCount + 1 );
                }
              }
              else
              {
                if( iChildIndex <= ( lastIndex + m_rightItems.Count ) )
                {
                  int index = iChildIndex - lastIndex;
                  InsertChildToList( m_rightItems, index, ( index > 0 ? m_rightItems[ index - 1 ] : m_selectedItem ), childAdded, 1 );
                }
                else
                {
                  lastIndex += m_rightItems.Count;

                  int index = iChildIndex - lastIndex;
                  if( index > m_rightHiddenItems.Count )
                    index = m_rightHiddenItems.Count;

                  InsertChildToList( m_rightHiddenItems, index, ( m_rightItems.Count > 0 ? m_rightItems[ m_rightItems.Count - 1 ] : m_selectedItem ), childAdded, 1 );
                }
              }
            }
          }
        }
        FillItems( false, 0 );
      }
    }

    /// <summary>
    /// A press on any wrapped child makes it the target selection.
    /// </summary>
    void child_PreviewMouseDown( object sender, MouseButtonEventArgs e )
    {
      FrameworkElement child = sender as FrameworkElement;
      if( null != child )
      {
        SelectChild( child );
      }
    }
    #endregion //Parent / Children relationship

    #region Panel loaded event handling
    /// <summary>
    /// Wraps every child except ContentLabel, sets the scroll extents, and announces the initial
    /// selection. It then replaces any adorner from an earlier load with a new one holding
    /// ContentLabel.
    /// </summary>
    private void PileFlowPanel_Loaded( object sender, RoutedEventArgs e )
    {
      foreach( FrameworkElement child in InternalChildren )
      {
        if( child != ContentLabel )
        {
          AddChild( child );
        }
      }

      m_extentHeight = Height;
      m_extentWidth = ItemsCount;
      InvalidateArrange();

      if( m_selectedItem != null )
      {
        RaisePileFlowItemActivated();
      }

      // Loaded can run again after the panel is re-attached. The old adorner is detached from its
      // child before a new one is added.
      if( null != m_adornerLayer && null != m_adorner )
      {
        m_adorner.Child = null;
        m_adornerLayer.Remove( m_adorner );
      }

      m_adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer( this );

      if( null != m_adornerLayer )
      {
        m_adorner = new PieFlowAdorner( this );
        m_adorner.Child = ContentLabel;
        m_adornerLayer.Add( m_adorner );
      }
    }
    #endregion //Panel loaded event handling

    #region IScrollInfo Members
    /// <summary>
    /// Only horizontal scrolling is supported. The extent is the item count, the viewport is one
    /// item wide, and the offset is the child index of the target selection.
    /// </summary>
    bool IScrollInfo.CanHorizontallyScroll
    {
      get
      {
        return true;
      }
      set
      {
      }
    }

    bool IScrollInfo.CanVerticallyScroll
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    double IScrollInfo.ExtentHeight
    {
      get
      {
        return m_extentHeight;
      }
    }

    double IScrollInfo.ExtentWidth
    {
      get
      {
        return m_extentWidth;
      }
    }

    double IScrollInfo.HorizontalOffset
    {
      get
      {
        return m_horizontalOffset;
      }
    }

    void IScrollInfo.LineDown()
    { }

    /// <summary>
    /// Line and wheel scrolling each move one item and then update the offset. Scrolling left
    /// brings the left neighbor to the center.
    /// </summary>
    void IScrollInfo.LineLeft()
    {
      MoveRight();
      InvalidateScroll();
    }

    void IScrollInfo.LineRight()
    {
      MoveLeft();
      InvalidateScroll();
    }

    void IScrollInfo.LineUp()
    { }

    Rect IScrollInfo.MakeVisible( Visual visual, Rect rectangle )
    {
      return Rect.Empty;
    }

    void IScrollInfo.MouseWheelDown()
    {
      MoveLeft();
      InvalidateScroll();
    }

    void IScrollInfo.MouseWheelLeft()
    { }

    void IScrollInfo.MouseWheelRight()
    { }

    void IScrollInfo.MouseWheelUp()
    {
      MoveRight();
      InvalidateScroll();
    }

    /// <summary>
    /// Pages move by PageScrollItemsCount, which can be 0 and then has no effect.
    /// </summary>
    void IScrollInfo.PageLeft()
    {
      MoveRight( PageScrollItemsCount );
      InvalidateScroll();
    }

    void IScrollInfo.PageRight()
    {
      MoveLeft( PageScrollItemsCount );
      InvalidateScroll();
    }

    void IScrollInfo.PageUp()
    { }

    void IScrollInfo.PageDown()
    { }

    ScrollViewer IScrollInfo.ScrollOwner
    {
      get
      {
        return m_scrollViewer;
      }
      set
      {
        if( value != m_scrollViewer )
        {
          m_scrollViewer = value;
        }
      }
    }

    /// <summary>
    /// Infinite offsets are clamped to the first and last child. The rounded target is compared
    /// with m_iDesiredIndex, and the difference is queued as moves.
    /// </summary>
    void IScrollInfo.SetHorizontalOffset( double offset )
    {
      offset = ( offset == double.NegativeInfinity ) ? 0 : offset;
      offset = ( offset == double.PositiveInfinity ) ? InternalChildren.Count - 1 : offset;

      int intoffset = ( int )Math.Round( offset, 0 );

      m_horizontalOffset = offset;
      int iCount = m_iDesiredIndex - intoffset;
      if( iCount < 0 )
      {
        // It counts as a reversal only when pending right moves would be overturned. With m_iMoves
        // = 2, a request of -1 just shortens the queue to 1; a request of -3 reverses it.
        MoveLeft( Math.Abs( iCount ), ( m_iMoves > 0 && ( m_iMoves + iCount > 0 ) == false ) );
      }
      else if( iCount > 0 )
      {
        MoveRight( iCount, ( m_iMoves < 0 ) && ( ( m_iMoves + iCount < 0 ) == false ) );
      }
    }

    void IScrollInfo.SetVerticalOffset( double offset )
    {
      m_vertOffset = offset;
    }
    double m_vertOffset = 0;
    double m_extentWidth = 0;
    double m_extentHeight = 0;

    double IScrollInfo.VerticalOffset
    {
      get
      {
        return m_vertOffset;
      }
    }

    double IScrollInfo.ViewportHeight
    {
      get
      {
        return ActualHeight;
      }
    }

    /// <summary>
    /// One unit wide, so the scroll thumb spans one item of the ItemsCount extent.
    /// </summary>
    double IScrollInfo.ViewportWidth
    {
      get
      {
        return 1D;
      }
    }
    #endregion //IScrollInfo Members
  }
}
