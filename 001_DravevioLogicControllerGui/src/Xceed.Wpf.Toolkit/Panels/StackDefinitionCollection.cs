using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Toolkit.Panels
{
  /// <summary>
  /// Exposes the StackDefinition objects to allow the programmer to specify and apply attached properties
  /// on the children elements of a StackPanel.
  /// </summary>
  public sealed class StackDefinitionCollection : IList<StackDefinition>, IList, INotifyCollectionChanged, INotifyPropertyChanged
  {
    #region Members

    /// <summary>
    /// First allocation size. After that the capacity doubles, giving 4, 8, 16 and so on.
    /// </summary>
    private const int DEFAULT_CAPACITY = 4;

    private int _size;
    private StackDefinition[] _items;

    private PropertyChangedEventHandler _propertyChanged;
    private NotifyCollectionChangedEventHandler _collectionChanged;
    private readonly StackedStackPanel _owner;

    /// <summary>
    /// Increased on every modification. Enumerators compare it to detect changes made during
    /// enumeration.
    /// </summary>
    private int _version;
    /// <summary>
    /// Starts at -1, so the first notification always raises a Count change, even for zero items.
    /// </summary>
    private int _countCache = -1;

    #endregion

    #region Constructors

    internal StackDefinitionCollection( StackedStackPanel owner )
    {
      _owner = owner;

      // Marks the owner's stacks dirty and requests a new measure from the start.
      this.PrivateOnModified();
    }

    #endregion

    #region Internal Properties

    internal int InternalCount
    {
      get { return _size; }
    }

    internal StackDefinition[] InternalItems
    {
      get { return _items; }
    }

    #endregion

    #region IList<StackDefinition> members

    /// <summary>
    /// Returns the index of the specified value.
    /// </summary>
    /// <param name="value">Element to have its index retrived.</param>
    public int IndexOf( StackDefinition value )
    {
      // This relies on the invariant that each connected item's Index equals its array slot. Every
      // insert, remove and shift keeps that invariant.
      if( (value != null) && (value.Parent == _owner) )
      {
        // by definition, if StackDefinition.Parent == _owner
        // we are up-to-date.
        return value.Index;
      }
      return -1;
    }

    /// <summary>
    /// Inserts an item into this collection.
    /// </summary>
    /// <param name="index">The index where the item will be inserted. The item will
    /// be appended to the list if the index equals Count.</param>
    /// <param name="value">The item to be added.</param>
    public void Insert( int index, StackDefinition value )
    {
      this.PrivateVerifyWriteAccess();
      // index == _size is allowed and appends the item.
      if( (index < 0) || (index > _size) )
        throw new ArgumentOutOfRangeException( "index" );
      this.PrivateValidateValueForAddition( value );

      this.PrivateInsert( index, value );
    }

    /// <summary>
    /// Removes an item from this collection at the specified index.
    /// </summary>
    /// <param name="index">The index at which the item will be removed.</param>
    public void RemoveAt( int index )
    {
      this.PrivateVerifyWriteAccess();
      if( (index < 0) || (index >= _size) )
        throw new ArgumentOutOfRangeException( "index" );

      // RemoveAt checks the write access and the range, and PrivateRemove does the rest.
      this.PrivateRemove( _items[ index ] );
    }

    /// <summary>
    /// Gets and sets the element at a specified index.
    /// </summary>
    /// <param name="index">Element index.</param>
    public StackDefinition this[ int index ]
    {
      get
      {
        if( (index < 0) || (index >= _size) )
          throw new ArgumentOutOfRangeException();

        return _items[ index ];
      }

      set
      {
        this.PrivateVerifyWriteAccess();
        // The value is validated before the index, so a bad value throws ArgumentException even
        // when the index is also out of range.
        this.PrivateValidateValueForAddition( value );

        if( (index < 0) || (index >= _size) )
          throw new ArgumentOutOfRangeException();

        // The old item is disconnected first. This clears its slot and resets its Index to -1
        // before the new item takes that slot.
        this.PrivateDisconnectChild( _items[ index ] );
        this.PrivateConnectChild( index, value );
      }
    }

    #endregion

    #region ICollection<StackDefinition> members

    /// <summary>
    /// Gets the number of elements contained in the <see cref="StackDefinitionCollection"/>.
    /// </summary>
    public int Count
    {
      get { return _size; }
    }

    /// <summary>
    /// Returns true while the owner panel is measuring or arranging.
    /// </summary>
    public bool IsReadOnly
    {
      // Writes during the owner's measure or arrange pass throw InvalidOperationException through
      // PrivateVerifyWriteAccess.
      get { return _owner.IsMeasureOverrideInProgress || _owner.IsArrangeOverrideInProgress; }
    }

    /// <summary>
    /// Adds an element to the <see cref="StackDefinitionCollection "/>.
    /// </summary>
    /// <param name="value">The element to add.</param>
    public void Add( StackDefinition value )
    {
      this.PrivateVerifyWriteAccess();
      this.PrivateValidateValueForAddition( value );

      this.PrivateInsert( _size, value );
    }

    /// <summary>
    /// Removes all elements from the <see cref="StackDefinitionCollection"/>.
    /// </summary>
    public void Clear()
    {
      this.PrivateVerifyWriteAccess();
      // Marks the owner dirty before the items are removed, while _size still covers them.
      this.PrivateOnModified();

      for( int i = 0; i < _size; i++ )
      {
        this.PrivateDisconnectChild( _items[ i ] );

        //Make sure to clean up as we go since we can't be guarenteed
        //that we actually stored these elements if we had any issues
        //on the Add method.
        _items[ i ] = null;
      }
      _size = 0;

      this.RaiseResetNotifications();
    }

    /// <summary>
    /// Determines if the <see cref="StackDefinitionCollection"/> contains an element.
    /// </summary>
    /// <param name="value">Element to check for.</param>
    /// <returns>True if the element exists in the <see cref="StackDefinitionCollection"/>, false otherwise. </returns>
    public bool Contains( StackDefinition value )
    {
      // Membership is decided by parent, not by scanning the array. This holds only while the
      // Parent and Index invariant holds.
      return ( (value != null) && (value.Parent == _owner));
    }

    /// <summary>
    /// Copies the <see cref="StackDefinitionCollection"/> to an array,
    /// starting at a particular array index. 
    /// </summary>
    /// <param name="array">The one-dimensional array to copy to.</param>
    /// <param name="index">The zero-based index in array at which copying begins. </param>
    public void CopyTo( StackDefinition[] array, int index )
    {
      if( array == null )
        throw new ArgumentNullException( "array" );
      if( index < 0 )
        throw new ArgumentOutOfRangeException( "index" );
      // The destination must have room for all _size items after index.
      if( ( array.Length - index ) < _size )
        throw new ArgumentOutOfRangeException( "index" );

      if( _size > 0 )
      {
        Array.Copy( _items, 0, array, index, _size );
      }
    }

    /// <summary>
    /// Removes an element from the <see cref="StackDefinitionCollection"/>.
    /// </summary>
    /// <param name="value">The element to remove.</param>
    /// <returns>True if the element was found and removed otherwise false.</returns>
    public bool Remove( StackDefinition value )
    {
      // A value with another parent, or none, returns false. A null value or one of a different
      // type throws.
      bool isValid = this.PrivateValidateValueForRemoval( value );
      if( isValid )
      {
        this.PrivateRemove( value );
      }
      return isValid;
    }

    #endregion

    #region IEnumerable<StackDefinition> members

    /// <summary>
    /// Returns an enumerator that iterates through this <see cref="StackDefinitionCollection"/>.
    /// </summary>
    /// <returns>An IEnumerator that iterates through this <see cref="StackDefinitionCollection"/>. </returns>
    IEnumerator<StackDefinition> IEnumerable<StackDefinition>.GetEnumerator()
    {
      // A version snapshot is taken here. Any later modification makes MoveNext and Reset throw.
      return (IEnumerator<StackDefinition>)new Enumerator( this );
    }

    #endregion

    #region ICollection members

    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool IsSynchronized
    {
      get { return false; }
    }

    /// <summary>
    /// Returns self.
    /// </summary>
    public object SyncRoot
    {
      get { return this; }
    }

    /// <summary>
    /// Copies the <see cref="StackDefinitionCollection"/> to an array,
    /// starting at a particular array index. 
    /// </summary>
    /// <param name="array">The one-dimensional array to copy to.</param>
    /// <param name="index">The zero-based index in array at which copying begins. </param>
    void ICollection.CopyTo( Array array, int index )
    {
      if( array == null )
        throw new ArgumentNullException( "array" );

      if( array.Rank != 1 )
        throw new ArgumentException( "Destination is multidimensional. Expected array of rank 1." );

      if( index < 0 )
        throw new ArgumentOutOfRangeException( "index" );
      if( ( array.Length - index ) < _size )
        throw new ArgumentOutOfRangeException( "index" );

      if( _size > 0 )
      {
        Array.Copy( _items, 0, array, index, _size );
      }
    }
    #endregion

    #region IEnumerable members

    /// <summary>
    /// Returns an enumerator that iterates through the <see cref="StackDefinitionCollection"/>.
    /// </summary>
    /// <returns>An IEnumerator that iterates through the <see cref="StackDefinitionCollection"/>. </returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return (IEnumerator)new Enumerator( this );
    }
    #endregion

    #region IList members

    /// <summary>
    /// Returns true while the owner panel is measuring or arranging.
    /// </summary>
    bool IList.IsFixedSize
    {
      get { return _owner.IsMeasureOverrideInProgress || _owner.IsArrangeOverrideInProgress; }
    }

    /// <summary>
    /// Gets or sets the element at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get or set.</param>
    /// <returns>The element at the specified index.</returns>
    object IList.this[ int index ]
    {
      get
      {
        if( index < 0 || index >= _size )
          throw new ArgumentOutOfRangeException( "index" );

        return _items[ index ];
      }
      set
      {
        this.PrivateVerifyWriteAccess();
        this.PrivateValidateValueForAddition( value );

        if( index < 0 || index >= _size )
          throw new ArgumentOutOfRangeException( "index" );

        this.PrivateDisconnectChild( _items[ index ] );
        this.PrivateConnectChild( index, value as StackDefinition );
      }
    }

    /// <summary>
    /// Adds an element to the <see cref="StackDefinitionCollection"/>.
    /// </summary>
    /// <param name="value">The element to add.</param>
    /// <returns>The zero-based index where the element was inserted.</returns>
    int IList.Add( object value )
    {
      this.PrivateVerifyWriteAccess();
      this.PrivateValidateValueForAddition( value );

      this.PrivateInsert( _size, value as StackDefinition );
      // The item was appended, so its index is the new count minus one.
      return ( _size - 1 );
    }

    /// <summary>
    /// Determines if the <see cref="StackDefinitionCollection"/> contains an element.
    /// </summary>
    /// <param name="value">Element to check for.</param>
    /// <returns>True if the element exists in the <see cref="StackDefinitionCollection"/>, false otherwise. </returns>
    bool IList.Contains( object value )
    {
      var stack = value as StackDefinition;

      return ( (stack != null) && (stack.Parent == _owner));
    }

    /// <summary>
    /// Returns the index of the specified value.
    /// </summary>
    /// <param name="value">Element to have its index retrived.</param>
    int IList.IndexOf( object value )
    {
      // Non-StackDefinition values are cast to null, and IndexOf returns -1 for null.
      return this.IndexOf( value as StackDefinition /* null if not castable  */);
    }

    /// <summary>
    /// Inserts an item into this collection.
    /// </summary>
    /// <param name="index">The index where the item will be inserted. The item will
    /// be appended to the list if the index equals Count.</param>
    /// <param name="value">The item to be added.</param>
    void IList.Insert( int index, object value )
    {
      this.PrivateVerifyWriteAccess();
      if( (index < 0) || (index > _size) )
        throw new ArgumentOutOfRangeException( "index" );
      this.PrivateValidateValueForAddition( value );

      this.PrivateInsert( index, value as StackDefinition );
    }

    /// <summary>
    /// Removes an element from the <see cref="StackDefinitionCollection"/>.
    /// </summary>
    /// <param name="value">The element to remove.</param>
    void IList.Remove( object value )
    {
      this.PrivateVerifyWriteAccess();

      if( this.PrivateValidateValueForRemoval( value ) )
      {
        this.PrivateRemove( value as StackDefinition );
      }
    }

    #endregion

    #region INotifyPropertyChanged members

    /// <summary>
    /// Fired when a property value has changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      // Lock-free subscribe. If another thread swaps the handler between the read and the
      // CompareExchange, the loop retries with the newer delegate, so no subscription is lost.
      add
      {
        var oldEventHandler = _propertyChanged;
        PropertyChangedEventHandler newEventHandler;
        do
        {
          newEventHandler = oldEventHandler;
          PropertyChangedEventHandler combination = (PropertyChangedEventHandler)Delegate.Combine( newEventHandler, value );
          oldEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(
              ref _propertyChanged,
              combination,
              newEventHandler );
        }
        while( oldEventHandler != newEventHandler );
      }
      remove
      {
        // Same retry loop for unsubscribing.
        var oldEventHandler = _propertyChanged;
        PropertyChangedEventHandler newEventHandler;
        do
        {
          newEventHandler = oldEventHandler;
          PropertyChangedEventHandler removal = (PropertyChangedEventHandler)Delegate.Remove( newEventHandler, value );
          oldEventHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(
              ref _propertyChanged,
              removal,
              newEventHandler );
        }
        while( oldEventHandler != newEventHandler );
      }
    }

    private void RaisePropertyChanged( string name )
    {
      if( _propertyChanged != null )
      {
        _propertyChanged( this, new PropertyChangedEventArgs( name ) );
      }
    }
    #endregion

    #region INotifyCollectionChanged members

    /// <summary>
    /// Fired when the collection has changed.
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
      add
      {
        var oldEventHandler = _collectionChanged;
        NotifyCollectionChangedEventHandler newEventHandler;
        do
        {
          newEventHandler = oldEventHandler;
          NotifyCollectionChangedEventHandler combination = (NotifyCollectionChangedEventHandler)Delegate.Combine( newEventHandler, value );
          oldEventHandler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(
              ref _collectionChanged,
              combination,
              newEventHandler );
        }
        while( oldEventHandler != newEventHandler );
      }
      remove
      {
        var oldEventHandler = _collectionChanged;
        NotifyCollectionChangedEventHandler newEventHandler;
        do
        {
          newEventHandler = oldEventHandler;
          NotifyCollectionChangedEventHandler removal = (NotifyCollectionChangedEventHandler)Delegate.Remove( newEventHandler, value );
          oldEventHandler = System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(
              ref _collectionChanged,
              removal,
              newEventHandler );
        }
        while( oldEventHandler != newEventHandler );
      }
    }

    private void RaiseCollectionChanged( NotifyCollectionChangedEventArgs args )
    {
      if( _collectionChanged != null )
      {
        _collectionChanged( this, args );
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Removes a range of elements from the <see cref="StackDefinitionCollection"/>.
    /// </summary>
    /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
    /// <param name="count">The number of elements to remove.</param>
    public void RemoveRange( int index, int count )
    {
      PrivateVerifyWriteAccess();

      // index must point at an existing item even when count is 0.
      if( ( index < 0 ) || ( index >= _size ) )
        throw new ArgumentOutOfRangeException( "index" );
      if( count < 0 )
        throw new ArgumentOutOfRangeException( "count" );
      // The range must end within the list. For example, with _size 5 and index 3, count may be at
      // most 2.
      if( ( _size - index ) < count )
        throw new ArgumentOutOfRangeException( "index" );

      PrivateOnModified();

      if( count > 0 )
      {
        // Disconnecting sets each slot to null and each Index to -1 before the tail items are
        // moved down.
        for( int i = ( index + count ) - 1; i >= index; i-- )
        {
          PrivateDisconnectChild( _items[ i ] );
        }
        _size -= count;
        // Moves the tail into the gap and renumbers it. With _size 5, index 1 and count 2, items 3
        // and 4 end up at 1 and 2, and slots 3 and 4 are set to null.
        for( int i = index; i < _size; i++ )
        {
          _items[ i ] = _items[ i + count ];
          _items[ i ].Index = i;
          _items[ i + count ] = null;
        }
      }
    }

    //For internal use only
    public void AddInternal( StackDefinition value )
    {
      this.PrivateInsert( _size, value );
    }

    //For internal use only
    public void RemoveAtInternal( int index )
    {
      // The read-only check is skipped here too, and only the index is checked.
      if( (index < 0) || (index >= _size) )
        throw new ArgumentOutOfRangeException( "index" );

      this.PrivateRemove( _items[ index ] );
    }

    internal void InternalTrimToSize()
    {
      // On an empty collection this drops the array. The next insert allocates DEFAULT_CAPACITY
      // again.
      this.PrivateSetCapacity( _size );
    }
    #endregion

    #region  Private Methods

    private void PrivateConnectChild( int index, StackDefinition value )
    {
      // Sets the index before attaching to the owner, so the item already knows its position when
      // it enters the parent tree.
      _items[ index ] = value;
      value.Index = index;

      _owner.AddLogicalChildInternal( value );
      value.OnEnterParentTree( _owner );
    }

    private void PrivateDisconnectChild( StackDefinition value )
    {
      // Leaves the parent tree first, while Index still names its slot. The slot and Index are
      // then cleared.
      value.OnExitParentTree();
      _items[ value.Index ] = null;
      value.Index = -1;
      _owner.RemoveLogicalChildInternal( value );
    }

    //To allow the caller to deal with index out of bounds if need be
    private void PrivateInsert( int index, StackDefinition value )
    {
      this.PrivateOnModified();

      //Resize the array if need be
      if( _items == null )
      {
        this.PrivateSetCapacity( DEFAULT_CAPACITY );
      }
      else if( _size == _items.Length )
      {
        // Max guards against a zero-length array, which doubling would leave at zero.
        this.PrivateSetCapacity( Math.Max( _items.Length * 2, DEFAULT_CAPACITY ) );
      }

      //Move elements "down" e.g. item on 0th index should move to 1 index and etc...
      for( int i = _size - 1; i >= index; i-- )
      {
        _items[ i + 1 ] = _items[ i ];
        _items[ i ].Index = i + 1;
      }

      //Insert the value
      _items[ index ] = null; //This is necessary because we need to clear
      //the childs parent stuff if value contains elements
      //from any other type of FrameworkElement itemscollection
      //links.
      _size++;

      this.PrivateConnectChild( index, value );
      this.RaiseEntryAddedNotifications( value, index );
    }

    private void PrivateOnModified()
    {
      _version++;
      _owner.AreStacksDirty = true;
      _owner.InvalidateMeasure();
    }

    //To allow the caller to deal with index out of bounds if need be
    private void PrivateRemove( StackDefinition value )
    {
      this.PrivateOnModified();

      // Read before disconnecting, because PrivateDisconnectChild resets Index to -1.
      int indexRemovedAt = value.Index;
      this.PrivateDisconnectChild( value );

      //Now that the value is out of the array move the rest up
      _size--;
      for( int i = indexRemovedAt; i < _size; i++ )
      {
        _items[ i ] = _items[ i + 1 ];
        _items[ i ].Index = i;
      }
      // Clears the now unused last slot left behind by the shift.
      _items[ _size ] = null;

      this.RaiseEntryRemovedNotifications( value, indexRemovedAt );
    }

    private void PrivateSetCapacity( int value )
    {
      // Zero or less releases the storage completely.
      if( value <= 0 )
      {
        _items = null;
        return;
      }

      if( ( _items == null ) || ( value != _items.Length ) )
      {
        var newItems = new StackDefinition[ value ];
        if( _size > 0 )
        {
          Array.Copy( _items, 0, newItems, 0, _size );
        }
        _items = newItems;
      }
    }

    private void PrivateValidateValueForAddition( object value )
    {
      if( value == null )
        throw new ArgumentNullException( "value" );

      var stackDefinition = value as StackDefinition;
      if( stackDefinition == null )
      {
        throw new ArgumentException( "'StackDefinitionCollection' must be type 'StackDefinition'." );
      }

      // An item can belong to only one collection, and its parent is set when it enters the tree.
      if( stackDefinition.Parent != null )
      {
        throw new ArgumentException( "Value already belongs to another 'StackDefinitionCollection'." );
      }
    }

    private bool PrivateValidateValueForRemoval( object value )
    {
      if( value == null )
        throw new ArgumentNullException( "value" );

      var stackDefinition = value as StackDefinition;
      if( stackDefinition == null )
      {
        throw new ArgumentException( "'StackDefinitionCollection' must be type 'StackDefinition'." );
      }

      // Only items that belong to this owner can be removed.
      return ( stackDefinition.Parent == _owner );

    }

    private void PrivateVerifyWriteAccess()
    {
      if( this.IsReadOnly )
      {
        throw new InvalidOperationException( "Cannot modify 'StackDefinitionCollection' in read-only state." );
      }
    }

    private void RaiseEntryAddedNotifications( StackDefinition entry, int index )
    {
      this.RaisePropertyChangedNotifications();

      if( index > -1 )
      {
        this.RaiseCollectionChanged(
            new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, entry, index ) );
      }
      else
      {
        this.RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
      }
    }

    private void RaiseEntryRemovedNotifications( StackDefinition entry, int index )
    {
      this.RaisePropertyChangedNotifications();

      if( index > -1 )
      {
        this.RaiseCollectionChanged(
            new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, entry, index ) );
      }
      else
      {
        this.RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
      }
    }

    private void RaisePropertyChangedNotifications()
    {
      // Count is raised only when the number actually changed since the last notification.
      if( this.Count != _countCache )
      {
        _countCache = this.Count;
        this.RaisePropertyChanged( "Count" );
      }
    }

    private void RaiseResetNotifications()
    {
      this.RaisePropertyChangedNotifications();
      this.RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
    }
    #endregion


    #region Private Structs
    /// <summary>
    /// Enumerator that detects changes to the collection. _currentElement holds the collection
    /// itself as a marker for "before start or after end", and null once disposed.
    /// </summary>
    internal struct Enumerator : IEnumerator<StackDefinition>, IDisposable, IEnumerator
    {
      internal Enumerator( StackDefinitionCollection collection )
      {
        _collection = collection;
        _index = -1;
        _version = ( _collection != null ) ? _collection._version : -1; //Only used for version checking.
        // The collection is used as the marker, so Current can tell "not started" from a real
        // item.
        _currentElement = collection; //Set to something other than null so we can tell state. e.g MoveNext was called before 
        //requesting current.
      }

      public bool MoveNext()
      {
        if( _collection != null ) //Might be disposed
        {
          this.PrivateValidate();
          // Every item read during enumeration goes through the checked indexer.
          if( _index < ( _collection._size - 1 ) )
          {
            _index++;
            _currentElement = _collection[ _index ];
            return true;
          }
          else
          {
            _currentElement = _collection;
            // Parks the index at the end, so further MoveNext calls keep returning false.
            _index = _collection._size; //So we can't call MoveNext twice.
          }
        }

        return false;
      }

      object IEnumerator.Current
      {
        get
        {
          // Anything other than the marker is a real item. Otherwise the index tells "not started"
          // (-1) from "finished".
          if( _currentElement != _collection )
          {
            return _currentElement;
          }

          if( _index == -1 )
            throw new InvalidOperationException( "Enumeration has not started. Call MoveNext." );

          throw new InvalidOperationException( "Enumeration already finished." );
        }
      }

      public StackDefinition Current
      {
        get
        {
          if( _currentElement != _collection )
          {
            return (StackDefinition)_currentElement;
          }
          if( _index == -1 )
            throw new InvalidOperationException( "Enumeration has not started. Call MoveNext." );

          throw new InvalidOperationException( "Enumeration already finished." );
        }
      }

      public void Reset()
      {
        if( _collection != null ) //Might be disposed
        {
          this.PrivateValidate();
          _currentElement = _collection;
          _index = -1;
        }
      }

      public void Dispose()
      {
        // After Dispose, MoveNext and Reset throw through PrivateValidate.
        _currentElement = null;
      }

      private void PrivateValidate()
      {
        if( _currentElement == null )
          throw new InvalidOperationException( "Collection was disposed, enumerator operations not valid." );
        if( _version != _collection._version )
          throw new InvalidOperationException( "Collection was modified; enumeration operation may not execute." );
      }

      private StackDefinitionCollection _collection;
      private int _index;
      private int _version;
      private object _currentElement;
    }
    #endregion


  }
}
