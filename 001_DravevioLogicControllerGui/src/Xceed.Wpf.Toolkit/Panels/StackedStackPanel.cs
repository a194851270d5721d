/*
 * Lays out children in side-by-side stacks: each child's attached Stack value picks a stack,
 * stacks follow one another along Orientation, and children pile up inside a stack along the other
 * axis. Measuring runs three steps in order: it rebuilds the definition array when AreStacksDirty
 * is set, resolves each definition's measure length, and regroups children into per-stack
 * StackData when IsDirty is set. It then measures every child and derives per-stack and panel-wide
 * scroll data. Arrange reuses that StackData and shifts children by the scroll offset. As
 * IScrollInfo it scrolls in whole stacks along Orientation and in pixels across it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Panels;

namespace Xceed.Wpf.Toolkit.Panels
{
  /// <summary>
  /// Represents a scrolling and virtualizing group of layout stacks.
  /// </summary>
  public class StackedStackPanel : AnimationPanel, IScrollInfo
  {
    /// <summary>
    /// Holds the definitions, the resolved definition array and the per-stack grouping of children;
    /// it is shared by measure, arrange and the scrolling helpers.
    /// </summary>
    private StackedLayoutData _layoutData;
    /// <summary>
    /// Packs the dirty and in-progress flags; each CacheBits value is used as a mask into this
    /// vector.
    /// </summary>
    private BitVector32 _cacheBits = new BitVector32();

    public StackedStackPanel()
    {
      // Both flags start set so the first measure builds the definition array and the per-stack
      // grouping from scratch.
      this.IsDirty = true;
      this.AreStacksDirty = true;
    }

    #region DefaultStackLength Property
    /// <summary>
    /// Gets or sets the default length value that will be given to each stack, by default.
    /// This property is used when the stack length is not defined explicitly in the StackDefinition.
    /// </summary>
    /// <value>The default length.</value>
    public StackLength DefaultStackLength
    {
      get
      {
        return (StackLength)this.GetValue( DefaultStackLengthProperty );
      }
      set
      {
        this.SetValue( DefaultStackLengthProperty, value );
      }
    }

    /// <summary>
    /// Identifies the DefaultStackLength dependency property.
    /// </summary>
    public static readonly DependencyProperty DefaultStackLengthProperty =
        DependencyProperty.Register( "DefaultStackLength", typeof( StackLength ), typeof( StackedStackPanel ),
        new FrameworkPropertyMetadata( StackLength.Auto,
     new PropertyChangedCallback( OnInvalidateMeasure ) ),
     new ValidateValueCallback( ValidateDefaultStackLengthValue ) );
    /// <summary>
    /// Rejects a StackLength whose IsDefault is true, so ValidateDefinitionsLayout can always fall
    /// back to this property's Value or Auto.
    /// </summary>
    private static bool ValidateDefaultStackLengthValue( object value )
    {
      if( ( ( StackLength )value ).IsDefault )
        throw new ArgumentException( "The default stack length must be Auto or an explicit value." );

      return true;
    }
    #endregion DefaultStackLength Property



    #region Orientation Property

    /// <summary>
    /// Gets or sets a value that indicates the dimension by which child elements are stacked.
    /// </summary>
    public Orientation Orientation
    {
      get
      {
        return ( Orientation )this.GetValue( OrientationProperty );
      }

      set
      {
        this.SetValue( OrientationProperty, value );
      }
    }

    /// <summary>
    /// Identifies the Orientation dependency property.
    /// </summary>
    /// <returns>
    /// The identifier for the <see cref="P:Xceed.Wpf.Toolkit.Panels.StackedStackPanel.Orientation"/> dependency property.
    /// </returns>
    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( StackedStackPanel ), new FrameworkPropertyMetadata( Orientation.Horizontal,
     new PropertyChangedCallback( OnInvalidateMeasure ) ) );

    #endregion Orientation Property



    #region Stack Attached Property

    public static int GetStack( DependencyObject d )
    {
      return ( int )d.GetValue( StackProperty );
    }

    public static void SetStack( DependencyObject d, int value )
    {
      d.SetValue( StackProperty, value );
    }

    /// <summary>
    /// Identifies the Stack dependency property.
    /// </summary>
    public static readonly DependencyProperty StackProperty =
        DependencyProperty.RegisterAttached( "Stack", typeof( int ), typeof( StackedStackPanel ), new FrameworkPropertyMetadata( 0, new PropertyChangedCallback( OnStackChanged ) ), new ValidateValueCallback( ValidateStackValue ) );
    /// <summary>
    /// Runs when a child's Stack value changes, and finds the owning panel either as the direct
    /// visual parent or as the active layout of a SwitchPanel parent.
    /// </summary>
    private static void OnStackChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      Visual visual = d as Visual;
      if( visual == null )
        return;

      Visual parent = VisualTreeHelper.GetParent( visual ) as Visual;

      StackedStackPanel stackedStackPanel = parent as StackedStackPanel;
      if( stackedStackPanel == null && parent is SwitchPanel )
        stackedStackPanel = ( parent as SwitchPanel ).ActiveLayout as StackedStackPanel;

      // Nothing is marked before the first measure, because the constructor has already set both
      // dirty flags.
      if( ( stackedStackPanel != null ) && ( stackedStackPanel.LayoutData != null ) && ( stackedStackPanel.IsMeasured ) )
      {
        // The definition array only needs rebuilding when the highest used stack index may change:
        // a value above the current maximum can raise it, and moving a child off the maximum can
        // lower it. For example, with MaxStackIndex 3, moving a child from 3 to 1 marks the
        // structure dirty, while moving one from 1 to 2 does not.
        if( ( int )e.NewValue > stackedStackPanel.LayoutData.MaxStackIndex || ( int )e.OldValue == stackedStackPanel.LayoutData.MaxStackIndex )
          stackedStackPanel.AreStacksDirty = true;

        // The children still need regrouping, because the child now belongs to a different
        // StackData.
        stackedStackPanel.IsDirty = true;
        if( stackedStackPanel != null )
          stackedStackPanel.InvalidateMeasure();
      }
    }

    /// <summary>
    /// Only negative stack indexes are rejected, so any value of zero or more is accepted.
    /// Definitions are added later to cover it.
    /// </summary>
    private static bool ValidateStackValue( object value )
    {
      int iValue = ( int )value;

      if( iValue < 0 )
        throw new ArgumentOutOfRangeException( "value" );

      return true;
    }
    #endregion Stack Attached Property


    #region StackDefinitions Property

    /// <summary>
    /// Gets the stackDefinitions.
    /// </summary>
    /// <value>The stack definitions.</value>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public StackDefinitionCollection StackDefinitions
    {
      // Creates the collection without a default definition. The LayoutData getter instead adds
      // one auto-sized definition, so the first of the two getters to run decides whether that
      // initial definition exists.
      get
      {
        if( this._layoutData == null )
          this._layoutData = new StackedLayoutData();

        if( this._layoutData.StackDefinitions == null )
          this._layoutData.StackDefinitions = new StackDefinitionCollection( this );

        return this._layoutData.StackDefinitions;
      }
    }
    #endregion StackDefinitions Property



    // BitVector Masks and Indices
    internal bool AreStacksDirty
    {
      get
      {
        return this._cacheBits[ ( int )CacheBits.AreStacksDirty ];
      }
      set
      {
        this._cacheBits[ ( int )CacheBits.AreStacksDirty ] = value;
      }
    }

    internal bool IsArrangeOverrideInProgress
    {
      get
      {
        return this._cacheBits[ ( int )CacheBits.IsArrangeOverrideInProgress ];
      }
      set
      {
        this._cacheBits[ ( int )CacheBits.IsArrangeOverrideInProgress ] = value;
      }
    }

    internal bool IsDirty
    {
      get
      {
        return this._cacheBits[ ( int )CacheBits.IsDirty ];
      }
      set
      {
        this._cacheBits[ ( int )CacheBits.IsDirty ] = value;
      }
    }

    internal bool IsMeasureOverrideInProgress
    {
      get
      {
        return this._cacheBits[ ( int )CacheBits.IsMeasureOverrideInProgress ];
      }
      set
      {
        this._cacheBits[ ( int )CacheBits.IsMeasureOverrideInProgress ] = value;
      }
    }

    private StackDefinition[] Stacks
    {
      get
      {
        return this.LayoutData.Stacks;
      }
    }

    /// <summary>
    /// On first use this creates the layout data with a single auto-sized definition, so Stacks can
    /// be resolved even when no definitions were declared.
    /// </summary>
    private StackedLayoutData LayoutData
    {
      get
      {
        if( this._layoutData == null )
        {
          this._layoutData = new StackedLayoutData();
          this._layoutData.StackDefinitions = new StackDefinitionCollection( this );
          this._layoutData.StackDefinitions.Add( new StackDefinition() );
          this._layoutData.StackDefinitions[ 0 ].IsAutoSizedStack = true;
        }
        return this._layoutData;
      }
    }

    private bool IsMeasured
    {
      get
      {
        return this._cacheBits[ ( int )CacheBits.IsMeasured ];
      }
      set
      {
        this._cacheBits[ ( int )CacheBits.IsMeasured ] = value;
      }
    }

    /// <summary>
    /// Scrolling is in effect only while a ScrollViewer owns this panel; otherwise the offsets are
    /// not applied to the arranged rectangles.
    /// </summary>
    private bool IsScrolling
    {
      get
      {
        return ( this._scrollOwner != null );
      }
    }

    #region Protected Methods

    /// <summary>
    /// Places each stack's children one after another inside a band as long as the stack's
    /// DesiredLength. It also records each definition's unscrolled start in Offset, which
    /// GetFinalStackDefinitionLength reads.
    /// </summary>
    protected override Size ArrangeChildrenOverride( UIElementCollection children, Size finalSize )
    {
      StackedLayoutData cachedFilteredData = this.LayoutData;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      // No StackDictionary means no measure has run since construction or since the layout was
      // deactivated, so there is nothing to place.
      if( cachedFilteredData.StackDictionary == null )
        return finalSize;

      try
      {
        this.IsArrangeOverrideInProgress = true;

        // The stack-axis offset is a stack index; GetStackOffset turns it into the pixel length of
        // the stacks before it, which is then subtracted from every rectangle.
        int stackStartIndex = CoerceOffsetToInteger( isHorizontal ? this._offset.X : this._offset.Y, cachedFilteredData.StackDictionary.Count );
        Vector stackOffset = this.GetStackOffset( stackStartIndex, cachedFilteredData, isHorizontal );
        double offset = 0d;

        for( int i = 0; i < this.Stacks.Length; i++ )
        {
          StackDefinition stack = this.Stacks[ i ];
          StackData stackData = cachedFilteredData.StackDictionary[ i ];

          // Offset is stored before any scroll shift, so it is a stack's position in unscrolled
          // panel coordinates.
          stack.Offset = offset;

          // The element-axis scroll offset of this stack, also a whole index, becomes a negative
          // pixel start. For example, children 20, 30 and 40 high with offset 2 start at -50, so
          // the third child lands at 0.
          int childStartIndex = CoerceOffsetToInteger( stack.ScrollOffset, stackData.Elements.Count );
          double elementOffset = this.GetElementOffset( childStartIndex, stackData, isHorizontal );
          int j = 0;

          // Arrange all children that were measured.
          foreach( UIElement child in stackData.Elements )
          {
            if( child != null )
            {
              // The stack-axis size comes from the stack's DesiredLength, not from the child, so
              // every child in a stack gets the same width (horizontal) or height (vertical).
              Rect rc = ( isHorizontal ) ? new Rect( offset, elementOffset, stackData.DesiredLength, child.DesiredSize.Height ) :
                                           new Rect( elementOffset, offset, child.DesiredSize.Width, stackData.DesiredLength );

              if( this.IsScrolling )
                rc.Offset( -stackOffset );

              this.ArrangeChild( child, rc );
              elementOffset += ( isHorizontal ) ? child.DesiredSize.Height : child.DesiredSize.Width;
              j++;
            }
          }

          // Stacks are laid end to end, so the next stack begins where this one's DesiredLength
          // ends.
          offset += stackData.DesiredLength;
        }

        // FinalOffset is the unscrolled end of the last stack and serves as the last stack's end
        // in GetFinalStackDefinitionLength.
        cachedFilteredData.FinalOffset = offset;
      }
      finally
      {
        this.IsArrangeOverrideInProgress = false;
      }
      return ( finalSize );
    }

    /// <summary>
    /// Measures each stack's children, finds which of them fit across the viewport to set that
    /// stack's own scroll data, then works out how many whole stacks fit along Orientation. The
    /// desired size is the sum of the stacks' lengths by the largest stack's stacked extent.
    /// </summary>
    protected override Size MeasureChildrenOverride( UIElementCollection children, Size constraint )
    {
      Size desiredSize = new Size();
      StackedLayoutData cachedFilteredData = this.LayoutData;
      bool isHorizontal = ( this.Orientation == Orientation.Horizontal );

      try
      {
        // IsMeasured lets OnStackChanged start reacting to later changes of the attached Stack
        // value.
        this.IsMeasured = true;
        this.IsMeasureOverrideInProgress = true;

        //calculate the representation of the stacks in memory and other data
        this.ValidateStackDefinitionsStructure();
        // Must run after the structure step, since it walks the resolved Stacks array, and before
        // ValidateStacks, since each new StackData copies a definition's MeasureLength.
        this.ValidateDefinitionsLayout();
        this.ValidateStacks();
        double totalStackLength = 0d;
        double maxStackBreadth = 0d;
        double maxLineLength = 0d;
        int stackCount = this.Stacks.Length;
        int numVisibleItems = 0;
        int numVisibleStacks = 0;
        // The requested stack-axis offset is clamped to a valid stack index. For example, an
        // offset of 7.6 with 5 stacks becomes 4.
        int stackStartIndex = CoerceOffsetToInteger( isHorizontal ? this._offset.X : this._offset.Y, stackCount );
        double viewportMeasure = isHorizontal ? constraint.Width : constraint.Height;
        bool countStacks = false;


        //assign measure length to each stack
        for( int i = 0; i < this.Stacks.Length; i++ )
        {
          StackDefinition definition = this.Stacks[ i ];
          StackData data = cachedFilteredData.StackDictionary[ i ];
          Size stackConstraint;

          // An auto-sized stack gives its children unlimited room and later widens to the largest
          // child, while a fixed stack limits children to its resolved Length along the stack
          // axis.
          if( data.IsAutoSizedStack )
          {
            stackConstraint = new Size( double.PositiveInfinity, double.PositiveInfinity );
          }
          else
          {
            stackConstraint = isHorizontal ? new Size( data.Length, double.PositiveInfinity ) : new Size( double.PositiveInfinity, data.Length );
          }

          // First child to show in this stack, taken from the definition's scroll offset and
          // clamped to the last child index.
          int elementStartIndex = CoerceOffsetToInteger( definition.ScrollOffset, data.Elements.Count - 1 );
          int elementEndIndex = -1;
          double viewportStackMeasure = isHorizontal ? constraint.Height : constraint.Width;

          // DesiredExtent is recomputed on every measure as the sum of the children's sizes across
          // the stack axis.
          data.DesiredExtent = 0;

          //first measure all visible elements to compute the desired size of each stack
          for( int j = 0; j < data.Elements.Count; j++ )
          {
            UIElement child = data.Elements[ j ];
            child.Measure( stackConstraint );
            data.DesiredExtent += ( isHorizontal ) ? child.DesiredSize.Height : child.DesiredSize.Width;

            // compute the height or width of stack when it is autosized
            if( data.IsAutoSizedStack )
              data.DesiredLength = Math.Max( data.DesiredLength, ( isHorizontal ) ? child.DesiredSize.Width : child.DesiredSize.Height );

            // EndIndex
            if( elementEndIndex == -1 && j >= elementStartIndex )
            {
              viewportStackMeasure -= ( isHorizontal ) ? child.DesiredSize.Height : child.DesiredSize.Width;
              if( ( viewportStackMeasure < 0 ) || DoubleHelper.AreVirtuallyEqual( viewportStackMeasure, 0d ) )
                elementEndIndex = j;
            }
          }

          // When the children from the start index do not fill the viewport, the end is the last
          // child.
          if( elementEndIndex == -1 )
            elementEndIndex = data.Elements.Count - 1;

          // Compensate bottom.
          while( elementStartIndex > 0 )
          {
            double tempViewportStackMeasure = viewportStackMeasure - ( isHorizontal ? data.Elements[ elementStartIndex - 1 ].DesiredSize.Height : data.Elements[ elementStartIndex - 1 ].DesiredSize.Width );
            if( ( tempViewportStackMeasure < 0 ) || DoubleHelper.AreVirtuallyEqual( viewportStackMeasure, 0d ) )
              break;

            elementStartIndex--;
            viewportStackMeasure = tempViewportStackMeasure;
          }

          int childCount = data.Elements.Count;
          int viewport = elementEndIndex - elementStartIndex;
          double offset = elementStartIndex;

          // Compensate for remaining portion.
          if( ( viewport == 0 ) || ( viewportStackMeasure > 0 ) || DoubleHelper.AreVirtuallyEqual( viewportStackMeasure, 0d ) )
            viewport++;

          // Set scroll data.
          if( !this.VerifyScrollData( viewport, childCount, offset, definition ) )
          {
            definition._viewport = viewport;
            definition._extent = childCount;

            // A horizontal panel's stacks are columns that scroll vertically, so the element
            // offset goes to the cross axis.
            if( isHorizontal )
              definition.SetVerticalOffset( offset );
            else
              definition.SetHorizontalOffset( offset );

            definition.OnScrollChange();
          }

          // The panel's cross-axis desired size is the tallest (or widest) stack's total of child
          // sizes.
          maxStackBreadth = Math.Max( maxStackBreadth, data.DesiredExtent );

          //compute the viewportMeasure
          if( i >= stackStartIndex && !countStacks )
          {
            double dblViewportMeasure2 = viewportMeasure - data.DesiredLength;
            if( dblViewportMeasure2 > 0 && !DoubleHelper.AreVirtuallyEqual( dblViewportMeasure2, 0d ) )
            {
              numVisibleStacks++;
              viewportMeasure = dblViewportMeasure2;
            }
            else
              countStacks = true;
          }

          numVisibleItems = Math.Max( numVisibleItems, data.Elements.Count );
          maxLineLength += data.DesiredLength;
          totalStackLength += data.DesiredLength;
        }

        desiredSize = isHorizontal ? new Size( maxLineLength, maxStackBreadth ) :
                                     new Size( maxStackBreadth, maxLineLength );


        //calculate how much compensation needs to be made
        if( !countStacks )
        {
          while( viewportMeasure > 0 && !DoubleHelper.AreVirtuallyEqual( viewportMeasure, 0d ) )
          {
            int newStartIndex = stackStartIndex - 1;

            if( newStartIndex < 0 )
              break;

            viewportMeasure -= cachedFilteredData.StackDictionary[ newStartIndex ].DesiredLength;

            if( viewportMeasure > 0 && !DoubleHelper.AreVirtuallyEqual( viewportMeasure, 0d ) )
            {
              stackStartIndex = newStartIndex;
              numVisibleStacks++;
            }

            else
              break;
          }
        }

        //Scrolling
        if( this.IsScrolling )
        {
          // Set Scrolling With Viewport, Extent, and Offset
          if( numVisibleStacks <= 0 && stackCount > 0 )
            numVisibleStacks = 1;

          // Along Orientation the viewport and extent are counts of stacks, and across it they are
          // pixel sizes from the constraint and the desired size.
          Size viewport = new Size( isHorizontal ? numVisibleStacks : constraint.Width, !isHorizontal ? numVisibleStacks : constraint.Height );
          Size extent = new Size( isHorizontal ? stackCount : desiredSize.Width, !isHorizontal ? stackCount : desiredSize.Height );
          // The stack-axis offset is the adjusted start index. The cross-axis offset is clamped
          // between 0 and extent minus viewport, so a pixel offset past the end is pulled back.
          Vector offset = new Vector( isHorizontal ? stackStartIndex : Math.Max( 0, Math.Min( this._offset.X, extent.Width - viewport.Width ) ), !isHorizontal ? stackStartIndex : Math.Max( 0, Math.Min( this._offset.Y, extent.Height - viewport.Height ) ) );

          this.SetScrollingData( viewport, extent, offset );
          // MakeVisible reads this last constraint as the size of the visible area in pixels.
          this._physicalViewport = constraint;
        }
      }
      finally
      {
        this.IsMeasureOverrideInProgress = false;
      }

      return ( desiredSize );
    }

    protected override void OnSwitchLayoutActivated()
    {
      this.IsDirty = true;
      this.AreStacksDirty = true;
      base.OnSwitchLayoutActivated();
    }

    /// <summary>
    /// The grouping and resolved array are dropped so arrange returns early and the next measure
    /// rebuilds both while this layout is inactive.
    /// </summary>
    protected override void OnSwitchLayoutDeactivated()
    {
      base.OnSwitchLayoutDeactivated();
      this.IsDirty = true;
      this.AreStacksDirty = true;

      this.LayoutData.StackDictionary = null;
      this.LayoutData.Stacks = null;
    }

    protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
    {
      this.IsDirty = true;
      this.AreStacksDirty = true;

      StackData stackData;
      // The removed child leaves its stack's element list at once, keyed by its attached Stack
      // value, so an arrange before the next measure does not place it.
      if( ( visualRemoved != null ) && ( this.LayoutData.StackDictionary != null ) && this.LayoutData.StackDictionary.TryGetValue( StackedStackPanel.GetStack( visualRemoved ), out stackData ) )
        stackData.Elements.Remove( ( UIElement )visualRemoved );
      base.OnVisualChildrenChanged( visualAdded, visualRemoved );
    }
    #endregion Protected Methods

    internal void AddLogicalChildInternal( object child )
    {
      this.AddLogicalChild( child );
    }

    /// <summary>
    /// A stack's final length is the distance from its Offset to the next stack's Offset, or to
    /// FinalOffset for the last stack, and is 0 while the structure is dirty. For example, lengths
    /// 80, 120 and 50 give offsets 0, 80 and 200 with FinalOffset 250, so stack 1 is 120 and stack
    /// 2 is 50.
    /// </summary>
    internal double GetFinalStackDefinitionLength( int stackIndex )
    {
      double finalLength = 0;
      if( !this.AreStacksDirty )
      {
        StackDefinition[] stacks = this.Stacks;
        if( stackIndex < ( stacks.Length - 1 ) )
          finalLength = stacks[ ( stackIndex + 1 ) % stacks.Length ].Offset;
        else
          finalLength = this._layoutData.FinalOffset;

        if( stackIndex != 0 )
          finalLength -= stacks[ stackIndex ].Offset;
      }

      return finalLength;
    }

    internal void RemoveLogicalChildInternal( object child )
    {
      base.RemoveLogicalChild( child );
    }

    /// <summary>
    /// Sums the sizes of the children before childIndex as a negative offset, so the child at
    /// childIndex starts at 0. An index past the last child gives 0.
    /// </summary>
    private double GetElementOffset( int childIndex, StackData stack, bool isHorizontal )
    {
      if( childIndex > stack.Elements.Count - 1 )
        return 0;

      double offset = 0;
      for( int i = 0; i < childIndex && i < stack.Elements.Count; i++ )
      {
        offset -= ( isHorizontal ) ? stack.Elements[ i ].DesiredSize.Height : stack.Elements[ i ].DesiredSize.Width;
      }
      return offset;
    }

    /// <summary>
    /// Turns a scroll offset into an index from 0 to numberOfItems - 1, truncating fractions. For
    /// example, 2.7 with 5 items gives 2, -3 gives 0 and 9 gives 4; with no items a finite offset
    /// gives 0.
    /// </summary>
    private static int CoerceOffsetToInteger( double offset, int numberOfItems )
    {
      int intOffset;
      if( double.IsNegativeInfinity( offset ) )
      {
        intOffset = 0;
      }
      else if( double.IsPositiveInfinity( offset ) )
      {
        intOffset = numberOfItems - 1;
      }
      else
      {
        intOffset = ( int )offset;
        intOffset = Math.Max( Math.Min( numberOfItems - 1, intOffset ), 0 );
      }
      return ( intOffset );
    }

    /// <summary>
    /// The stack-axis part is the summed DesiredLength of the stacks before childIndex. The
    /// cross-axis part is the raw pixel offset, since that axis scrolls physically.
    /// </summary>
    private Vector GetStackOffset( int childIndex, StackedLayoutData layoutData, bool isHorizontal )
    {
      if( childIndex > layoutData.StackDictionary.Count - 1 )
        return new Vector();

      Vector stackOffset = new Vector();
      for( int i = 0; i < childIndex && i < layoutData.StackDictionary.Count; i++ )
      {
        if( isHorizontal )
          stackOffset.X += ( layoutData.StackDictionary[ i ].DesiredLength );
        else
          stackOffset.Y += ( layoutData.StackDictionary[ i ].DesiredLength );
      }

      //This is here so that shifting a StackedStackPanel left/right when orientation is vertical and scrollviewer is set to Hidden does not occur
      if( isHorizontal )
        stackOffset.Y = this._offset.Y;
      else
        stackOffset.X = this._offset.X;

      return stackOffset;
    }

    /// <summary>
    /// Returns true only when viewport, extent and offset all match the definition's stored values
    /// within DoubleHelper's tolerance.
    /// </summary>
    private bool VerifyScrollData( double viewport, double extent, double scrollOffset, StackDefinition sd )
    {
      bool valid = true;

      valid &= DoubleHelper.AreVirtuallyEqual( viewport, sd._viewport );
      valid &= DoubleHelper.AreVirtuallyEqual( extent, sd._extent );
      valid &= DoubleHelper.AreVirtuallyEqual( scrollOffset, sd.ScrollOffset );

      return ( valid );
    }

    /// <summary>
    /// Resolves each definition's MeasureLength. A definition is fixed when its Length is not Auto
    /// and is either explicit or falls back to a non-Auto DefaultStackLength. The length is clamped
    /// to MaxLength, and MinLength is raised to that value. For example, Length 150 with Max 100
    /// gives 100, and Length 50 with Min 80 gives 80.
    /// </summary>
    private void ValidateDefinitionsLayout()
    {
      StackDefinition[] stacks = this.Stacks;
      StackLength defaultStackLength = this.DefaultStackLength;

      for( int i = 0; i < stacks.Length; i++ )
      {
        stacks[ i ].OnBeforeLayout();

        double minLength = stacks[ i ].MinLength;
        double maxLength = stacks[ i ].MaxLength;
        double rLength = 0;

        if( ( !stacks[ i ].Length.IsAuto ) && ( ( !stacks[ i ].Length.IsDefault ) || ( !defaultStackLength.IsAuto ) ) )
        {
          stacks[ i ].IsAutoSizedStack = false;
          rLength = stacks[ i ].Length.IsDefault ? DefaultStackLength.Value : stacks[ i ].Length.Value;
          minLength = Math.Max( minLength, Math.Min( rLength, maxLength ) );
        }
        else
          stacks[ i ].IsAutoSizedStack = true;


        stacks[ i ].UpdateMinLength( minLength );
        stacks[ i ].MeasureLength = Math.Max( minLength, Math.Min( rLength, maxLength ) );
      }
    }

    /// <summary>
    /// Runs only when AreStacksDirty is set. It grows the definition collection so every used stack
    /// index has a definition, then drops trailing definitions that were added automatically.
    /// </summary>
    private void ValidateStackDefinitionsStructure()
    {
      if( this.AreStacksDirty )
      {
        StackedLayoutData layoutData = this.LayoutData;
        layoutData.MaxStackIndex = 0;

        // MaxStackIndex is the highest attached Stack value among the children, or 0 when there
        // are none.
        foreach( UIElement child in this.InternalChildren )
        {
          int stackValue = StackedStackPanel.GetStack( child );
          if( stackValue > layoutData.MaxStackIndex )
            layoutData.MaxStackIndex = stackValue;
        }

        if( layoutData.StackDefinitions == null )
        {
          // No StackDefinitions have been created and
          // the current definition collection is invalid. Create 
          // an default StackDefinition for ever stack.
          // NOTE: If this has not been done already.
          if( layoutData.Stacks == null )
            layoutData.Stacks = new StackDefinition[] { new StackDefinition() };
        }
        else
        {
          // Ensure that we have enough StackDefinitions for all
          // stacks being displayed.
          for( int i = layoutData.StackDefinitions.InternalCount; i <= layoutData.MaxStackIndex; i++ )
            layoutData.StackDefinitions.AddInternal( new StackDefinition( false ) );

          // Remove any extra StackDefinitions that were not set by the user.
          if( layoutData.MaxStackIndex < layoutData.StackDefinitions.InternalCount - 1 )
          {
            // Trailing definitions are removed from the end down, stopping at the first
            // user-defined one. For example, with user definitions 0 and 1 and added ones 2 to 4,
            // a maximum of 0 removes 4, 3 and 2 and keeps 1.
            for( int i = layoutData.StackDefinitions.InternalCount - 1; i > layoutData.MaxStackIndex; i-- )
            {
              if( layoutData.StackDefinitions[ i ].IsUserDefinedStack )
                break;

              layoutData.StackDefinitions.RemoveAtInternal( i );
            }
          }

          // Reduce memory footprint by releasing extra capacity
          layoutData.StackDefinitions.InternalTrimToSize();

          // Update cache to use collection of StackDefinitions
          if( layoutData.StackDefinitions.InternalCount == 0 )
            layoutData.Stacks = new StackDefinition[] { new StackDefinition() };
          else
            layoutData.Stacks = layoutData.StackDefinitions.InternalItems;
        }

        this.AreStacksDirty = false;
      }
    }

    /// <summary>
    /// Runs only when IsDirty is set. It creates a fresh StackData for every resolved definition,
    /// keyed by the definition's Index, and assigns each child to the entry for its attached Stack
    /// value.
    /// </summary>
    private void ValidateStacks()
    {
      if( this.IsDirty )
      {
        UIElementCollection children = this.InternalChildren;
        StackedLayoutData layoutData = this.LayoutData;
        bool isHorizontal = ( this.Orientation == Orientation.Horizontal );
        Dictionary<int, StackData> stackDictionary = new Dictionary<int, StackData>();

        foreach( StackDefinition definition in layoutData.Stacks )
        {
          stackDictionary[ definition.Index ] = new StackData( definition );
          definition.IsParentHorizontal = isHorizontal;
        }

        // MaxStackIndex now follows the resolved array, which may be larger than the highest used
        // index when user definitions remain.
        layoutData.MaxStackIndex = layoutData.Stacks.Length - 1;

        foreach( UIElement child in children )
        {
          if( child != null )
          {
            int stackValue = StackedStackPanel.GetStack( child );

            //Add the child to the correct stack
            stackDictionary[ stackValue ].Elements.Add( child );
          }
        }

        layoutData.StackDictionary = stackDictionary;
        this.IsDirty = false;
      }
    }

    #region ScrollInfo Members
    private bool _allowHorizontal;
    private bool _allowVertical;
    private ScrollViewer _scrollOwner;
    /// <summary>
    /// Last offset passed to SetScrollingData, used only to decide whether the owner must be
    /// notified.
    /// </summary>
    private Vector _computedOffset = new Vector( 0, 0 );
    private Size _viewport;
    private Size _physicalViewport;
    private Size _extent = new Size( 0, 0 );
    /// <summary>
    /// Requested scroll position: the stack-axis part counts whole stacks and the cross-axis part
    /// is in pixels. Measure coerces it to valid values.
    /// </summary>
    private Vector _offset = new Vector( 0, 0 );

    public bool CanHorizontallyScroll
    {
      get
      {
        return _allowHorizontal;
      }
      set
      {
        _allowHorizontal = value;
      }
    }

    public bool CanVerticallyScroll
    {
      get
      {
        return _allowVertical;
      }
      set
      {
        _allowVertical = value;
      }
    }

    public double ExtentHeight
    {
      get
      {
        return _extent.Height;
      }
    }

    public double ExtentWidth
    {
      get
      {
        return ( _extent.Width );
      }
    }

    public double HorizontalOffset
    {
      get
      {
        return _offset.X;
      }
    }

    /// <summary>
    /// One line is one stack along Orientation, or 16 pixels across it.
    /// </summary>
    public void LineDown()
    {
      SetVerticalOffset( this.VerticalOffset + ( Orientation == Orientation.Vertical ? 1 : 16 ) );
    }

    public void LineLeft()
    {
      SetHorizontalOffset( this.HorizontalOffset - ( Orientation == Orientation.Horizontal ? 1 : 16 ) );
    }

    public void LineRight()
    {
      SetHorizontalOffset( this.HorizontalOffset + ( Orientation == Orientation.Horizontal ? 1 : 16 ) );
    }

    public void LineUp()
    {
      SetVerticalOffset( VerticalOffset - ( Orientation == Orientation.Vertical ? 1 : 16 ) );
    }

    /// <summary>
    /// Converts the rectangle into the children's parent's coordinates. When scrolling, it also
    /// scrolls the panel so the rectangle comes into view. The converted rectangle is returned
    /// either way, and Rect.Empty is returned for an empty rectangle, a null visual or a visual
    /// outside the panel.
    /// </summary>
    public Rect MakeVisible( Visual visual, Rect rectangle )
    {
      if( rectangle.IsEmpty || visual == null || ( object )visual == ( object )this || !ChildrensParent.IsAncestorOf( visual ) )
        return Rect.Empty;

      rectangle = visual.TransformToAncestor( ChildrensParent ).TransformBounds( rectangle );

      if( !IsScrolling )
        return rectangle;

      // The returned index is used below to look up the child in InternalChildren, whose attached
      // Stack value is then read.
      int stackIndex = this.FindChildFromVisual( visual );

      if( stackIndex == -1 )
        throw new ArgumentException( "visual" );

      bool isHorizontal = ( Orientation == Orientation.Horizontal );

      int stackCount = this._layoutData.StackDictionary.Count;
      UIElement child = this.InternalChildren[ stackIndex ];
      int stack = GetStack( child );

      if( stack < 0 )
        throw new InvalidOperationException();

      // The current viewport's stack-axis start in pixels is the summed length of the stacks
      // before the first visible one. Adding it to the rectangle undoes the shift arrange applied,
      // putting both in unscrolled coordinates.
      double stackExtent = this.GetStackExtent( isHorizontal, stackCount );
      Vector stackOffset = new Vector();
      if( isHorizontal )
      {
        stackOffset.X = stackExtent;
        stackOffset.Y = this._offset.Y;
      }
      else
      {
        stackOffset.Y = stackExtent;
        stackOffset.X = this._offset.X;
      }

      Rect r2 = rectangle;
      r2.Offset( stackOffset );

      // Needs a size from at least one scrolling measure. When ScrollHelper.ScrollLeastAmount
      // reports a change, its physical offset is turned back into offsets this panel understands.
      if( this._physicalViewport.Width > 0 && this._physicalViewport.Height > 0 )
      {
        Rect r1 = new Rect( new Point( stackOffset.X, stackOffset.Y ), this._physicalViewport );
        Vector newPhysOffset;
        bool changed = ScrollHelper.ScrollLeastAmount( r1, r2, out newPhysOffset );
        if( changed )
          this.ScrollToNewPhysicalOffset( newPhysOffset, isHorizontal );
      }

      return rectangle;
    }

    private double GetStackExtent( bool isHorizontal, int stackCount )
    {
      double stackExtent = 0;
      int stackStartIndex = CoerceOffsetToInteger( isHorizontal ? this._offset.X : this._offset.Y, stackCount );
      for( int i = 0; i < stackStartIndex; i++ )
        stackExtent += this._layoutData.StackDictionary[ i ].DesiredLength;

      return stackExtent;
    }

    /// <summary>
    /// Only the stack-axis part needs converting to a stack index; the cross axis is already in
    /// pixels.
    /// </summary>
    private void ScrollToNewPhysicalOffset( Vector newPhysOffset, bool isHorizontal )
    {
      if( isHorizontal )
      {
        this.SetHorizontalOffset( this.GetLogicalOffsetFromPhysical( newPhysOffset.X, isHorizontal ) );
        this.SetVerticalOffset( newPhysOffset.Y );
      }
      else
      {
        this.SetHorizontalOffset( newPhysOffset.X );
        this.SetVerticalOffset( this.GetLogicalOffsetFromPhysical( newPhysOffset.Y, isHorizontal ) );
      }
    }

    /// <summary>
    /// Counts stacks whose start lies before the target pixel offset, which rounds up to the next
    /// stack boundary. For example, three 100-pixel stacks with a target of 150 give 2, and a
    /// target of 100 gives 1.
    /// </summary>
    private double GetLogicalOffsetFromPhysical( double newPhysOffset, bool isHorizontal )
    {
      int stackCount = this._layoutData.StackDictionary.Count;
      int result = 0;
      double physOffset = 0;

      for( int i = 0; i < stackCount; i++ )
      {
        if( ( physOffset >= newPhysOffset ) || DoubleHelper.AreVirtuallyEqual( physOffset, newPhysOffset ) )
          break;

        physOffset += this._layoutData.StackDictionary[ i ].DesiredLength;
        result++;
      }

      return result;
    }

    /// <summary>
    /// Vertical wheel steps use the system's WheelScrollLines setting, while horizontal wheel steps
    /// below use a fixed 3 lines.
    /// </summary>
    public void MouseWheelDown()
    {
      SetVerticalOffset( this.VerticalOffset + ( SystemParameters.WheelScrollLines * ( Orientation == Orientation.Vertical ? 1 : 16 ) ) );
    }

    public void MouseWheelLeft()
    {
      SetHorizontalOffset( HorizontalOffset - ( 3.0 * ( Orientation == Orientation.Horizontal ? 1 : 16 ) ) );
    }

    public void MouseWheelRight()
    {
      SetHorizontalOffset( HorizontalOffset + ( 3.0 * ( Orientation == Orientation.Horizontal ? 1 : 16 ) ) );
    }

    public void MouseWheelUp()
    {
      SetVerticalOffset( this.VerticalOffset - ( SystemParameters.WheelScrollLines * ( Orientation == Orientation.Vertical ? 1 : 16 ) ) );
    }

    /// <summary>
    /// ViewportHeight counts stacks in a vertical panel and pixels in a horizontal one, so a page
    /// is either the visible stacks or the visible height.
    /// </summary>
    public void PageDown()
    {
      SetVerticalOffset( VerticalOffset + ViewportHeight );
    }

    public void PageLeft()
    {
      SetHorizontalOffset( HorizontalOffset - ViewportWidth );
    }

    public void PageRight()
    {
      SetHorizontalOffset( HorizontalOffset + ViewportWidth );
    }

    public void PageUp()
    {
      SetVerticalOffset( VerticalOffset - ViewportHeight );
    }

    public ScrollViewer ScrollOwner
    {
      get
      {
        return _scrollOwner;
      }
      set
      {
        // A new owner starts from zero offset and empty sizes, and the next measure fills them
        // again.
        if( _scrollOwner != value )
        {
          _scrollOwner = value;
          ResetScrollInfo();
        }
      }
    }

    private void ResetScrollInfo()
    {
      this._offset = new Vector( 0, 0 );
      _physicalViewport = _viewport = _extent = new Size( 0, 0 );
    }

    /// <summary>
    /// The offset is always stored so later coercion sticks, but the owner is notified only when
    /// viewport, extent or offset differ from the values last reported.
    /// </summary>
    private void SetScrollingData( Size viewport, Size extent, Vector offset )
    {
      this._offset = offset;

      if( !DoubleHelper.AreVirtuallyEqual( viewport, _viewport ) ||
          !DoubleHelper.AreVirtuallyEqual( extent, _extent ) ||
          !DoubleHelper.AreVirtuallyEqual( offset, _computedOffset ) )
      {
        this._viewport = viewport;
        this._extent = extent;
        this._computedOffset = offset;
        this.OnScrollChange();
      }
    }

    public void SetHorizontalOffset( double offset )
    {
      // NaN throws and negatives are clamped to 0. The upper bound is left to the next measure,
      // which coerces the offset against the stack count or extent.
      offset = this.ValidateInputOffset( offset, "HorizontalOffset" );
      if( !DoubleHelper.AreVirtuallyEqual( offset, this._offset.X ) )
      {
        this._offset.X = offset;
        InvalidateMeasure();
      }
    }

    public void SetVerticalOffset( double offset )
    {
      offset = this.ValidateInputOffset( offset, "VerticalOffset" );

      if( !DoubleHelper.AreVirtuallyEqual( offset, this._offset.Y ) )
      {
        this._offset.Y = offset;
        InvalidateMeasure();
      }
    }

    private double ValidateInputOffset( double offset, string parameterName )
    {
      if( double.IsNaN( offset ) )
        throw new ArgumentOutOfRangeException( parameterName );

      return Math.Max( 0.0, offset );
    }

    public double VerticalOffset
    {
      get
      {
        return _offset.Y;
      }
    }

    public double ViewportHeight
    {
      get
      {
        return _viewport.Height;
      }
    }

    public double ViewportWidth
    {
      get
      {
        return _viewport.Width;
      }
    }

    private void OnScrollChange()
    {
      if( ScrollOwner != null )
        ScrollOwner.InvalidateScrollInfo();
    }
    #endregion ScrollInfo Members

    /// <summary>
    /// Changing DefaultStackLength or Orientation marks only IsDirty, so the children are regrouped
    /// but the definition array is not rebuilt.
    /// </summary>
    static void OnInvalidateMeasure( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      StackedStackPanel stackedStackPanel = d as StackedStackPanel;
      stackedStackPanel.IsDirty = true;
      stackedStackPanel.InvalidateMeasure();
    }

    #region Private Classes

    /// <summary>
    /// MaxStackIndex is first set from the children's Stack values and then from the resolved
    /// array. FinalOffset is the end of the last stack after arrange.
    /// </summary>
    private sealed class StackedLayoutData
    {
      internal StackDefinitionCollection StackDefinitions;
      internal StackDefinition[] Stacks;
      internal Dictionary<int, StackData> StackDictionary;
      internal int MaxStackIndex;
      internal double FinalOffset;
    }

    /// <summary>
    /// Length is the resolved fixed length and DesiredLength starts from it. For an auto-sized
    /// stack, DesiredLength grows to the widest (or tallest) child during measure, and
    /// DesiredExtent is the total size of its children across the stack axis.
    /// </summary>
    private sealed class StackData
    {
      internal List<UIElement> Elements = new List<UIElement>();
      internal double Length;
      internal bool IsAutoSizedStack;
      internal double DesiredLength;
      internal double DesiredExtent;

      public StackData( StackDefinition sd )
      {
        this.Length = sd.MeasureLength;
        this.DesiredLength = sd.MeasureLength;
        this.IsAutoSizedStack = sd.IsAutoSizedStack;
      }

      internal StackData()
      {
        this.IsAutoSizedStack = true;
      }
    }
    #endregion Private Classes







    // Cache Bits
    private enum CacheBits
    {
      /// <summary>
      /// Each value is a single distinct bit used as a BitVector32 mask, so the flags are set and
      /// cleared independently.
      /// </summary>
      AreStacksDirty = 0x00010000,
      IsDirty = 0x00020000,
      IsArrangeOverrideInProgress = 0x00040000,
      IsMeasured = 0x00080000,
      IsMeasureOverrideInProgress = 0x00100000,
    }
  }
}
