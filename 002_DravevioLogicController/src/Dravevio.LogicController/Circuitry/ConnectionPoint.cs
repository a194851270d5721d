/*
 * Base for in and out points. It holds a fresh id, the owning element's id, the datatype, the
 * display and edit flags, and the raw value, which the Value getter inverts on demand. CloneFrom
 * copies the flags and a clone of the raw value, but keeps this point's own Id, ElementId and
 * DataType.
 */
namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// What in and out points have in common
    /// </summary>
    public abstract class ConnectionPoint : IConnectionPoint
    {
        /// <summary>
        /// Always stored uninverted; inversion is applied only when Value is read.
        /// </summary>
        private Value _value;

        protected ConnectionPoint(Id elementId, Datatype dataType)
        {
            Id = Id.New();
            ElementId = elementId;
            DataType = dataType;
            IsVisible = true;
            // New points start visible with editable visibility; CanEditValue and IsInverted start
            // false.
            CanEditVisibility = true;
        }

        public Id Id { get; set; }

        public Id ElementId { get; private set; }

        public void UpdateElementId(Id newId)
        {
            ElementId = newId;
        }

        public abstract bool IsLinked { get; }

        public Datatype DataType { get; private set; }

        public bool IsVisible { get; set; }

        public bool CanEditVisibility { get; set; }

        public bool CanEditValue { get; set; }

        public bool IsInverted { get; set; }

        public bool CanInvert
        {
            get { return DataType == Datatype.OneBit; }
        }

        /// <summary>
        /// The value; a visible (linked) point that is inverted gives its value inverted
        /// </summary>
        public Value Value
        {
            // Because the setter stores as given, setting a value on an inverted, visible point
            // and reading it back yields _value.Inverted(); a hidden point ignores IsInverted.
            get { return IsInverted && IsVisible && _value != null ? _value.Inverted() : _value; }
            set { _value = value; }
        }

        public Value InternalGetValue
        {
            // The raw value, without inversion, so CloneFrom does not invert twice when copying an
            // inverted point.
            get { return _value; }
        }

        public abstract void Reset();

        public void CloneFrom(IConnectionPoint source)
        {
            IsVisible = source.IsVisible;
            CanEditVisibility = source.CanEditVisibility;
            CanEditValue = source.CanEditValue;
            IsInverted = source.IsInverted;
            // Copies source.InternalGetValue.Clone(), and null stays null.
            _value = source.InternalGetValue != null ? source.InternalGetValue.Clone() : null;
        }
    }
}
