/*
 * Wraps a runtime connection point for the circuit editor. The wrapper adds name, description,
 * selection, position and data-type handling, while the runtime object keeps id, value,
 * visibility, inversion and link state. Data-type queries and updates go through the
 * DatapointTypeManager of the parent element's runtime context, so members that use Element need a
 * parent. Visibility and data type both drive the stored value through ApplyValue: a visible point
 * has its value cleared, and a hidden one gets a default from GetDefault, which subclasses
 * override. Position snaps to two decimals and ignores small moves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Simulation;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Elements
{
    public abstract class VisualConnectionPoint : NotificationObject, IVisualConnectionPoint
    {
        #region Fields

        private readonly IConnectionPoint _point;
        private string _name;
        private readonly IVisualRuntimeElement _parent;
        private Point _position;
        private bool _isSelected;
        private string _description;

        #endregion

        protected VisualConnectionPoint(IConnectionPoint point, string name, string shortName, IVisualRuntimeElement parent = null)
        {
            _point = point;
            _name = name;
            _parent = parent;
            ShortName = shortName;
        }

        public IVisualRuntimeElement Element { get { return _parent; } }

        /// <summary>
        /// Casts the wrapped runtime point to the interface a subclass expects; a point of another
        /// type fails the cast.
        /// </summary>
        protected T Point<T>() where T : IConnectionPoint { return (T)_point; }

        #region IViewInPoint Members

        public Id Id { get { return _point.Id; } set { _point.Id = value; } }
        public string Name { get { return _name; } set { Set(_name, value, v => _name = v); } }

        /// <summary>
        /// Shows the name followed by the point's current datapoint type in parentheses; the setter
        /// ignores input.
        /// </summary>
        public string Tooltip { get { return string.Format("{0} ({1})", _name, Element.Runtime.Context.DatapointTypeManager.GetCurrentFor(Runtime)); } set { } }

        public Value Value { get { return _point.Value; } }
        public virtual Value InternalGetValue { get { return Value; } }

        private Dravevio.LogicController.Gui.Simulation.SimulationConnectionPointData _simulationInfo;
        public Dravevio.LogicController.Gui.Simulation.SimulationConnectionPointData SimulationInformation
        {
            // Built lazily and only for linked points; an unlinked point yields null. Inversion is
            // reported only for in points. The cached object stays until LinkStateChanged clears
            // it.
            get { return _simulationInfo ?? (_simulationInfo = _point.IsLinked ? new Dravevio.LogicController.Gui.Simulation.SimulationConnectionPointData(() => _point is IInPoint && IsInverted, () => Value) : null); }
        }

        public void LinkStateChanged()
        {
            // Drops the cache so the next read rebuilds it for the new link state.
            _simulationInfo = null;
            OnPropertyChanged(() => SimulationInformation);
        }

        public virtual void CloneFrom(IVisualConnectionPoint source)
        {
            // Copies the runtime state from the source point, then announces the properties that
            // this copy can change.
            Point<IConnectionPoint>().CloneFrom(source.Runtime);
            OnPropertyChanged(() => IsInverted);
            OnPropertyChanged(() => IsVisible);
            OnPropertyChanged(() => Value);
        }

        public void Raise<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(propertyExpression);
        }

        public bool IsSelected { get { return _isSelected; } set { Set(_isSelected, value, isSelected => _isSelected = isSelected); } }
        public bool IsCut { get { return false; } set { } }
        public bool IsEditMode { get { return false; } set { } }

        public Datatype DataType { get { return _point.DataType; } }
        public virtual Datatype CurrentDataType { get { return Element.Runtime.Context.DatapointTypeManager.GetCurrentFor(_point).Type.AsDataType(); } set { } }

        public void UpdateCurrentDataType(IDatapointType type, IDatapointSubtype subtype = null)
        {
            UpdateCurrentDataType(DataTypeInfo.For(type, subtype));
        }

        public void UpdateCurrentDataType(DataTypeInfo info)
        {
            // Captured before the manager update, because CurrentDataType reads from the manager.
            var previous = CurrentDataType;
            Element.Runtime.Context.DatapointTypeManager.UpdateCurrentType(_point, info);
            Element.DataTypeUpdated(this, info);
            OnPropertyChanged(() => CurrentDataType);
            // Only a real change of data type resets the value; applying the same type again keeps
            // it.
            if (previous != info.Type.AsDataType())
            {
                _point.Value = null;
                ApplyValue();
            }
        }

        public virtual bool CanBeLinkedWithDatatype(Datatype thisType) { return true; }

        public virtual IEnumerable<Datatype> AllowedDatatypes
        {
            get
            {
                return new[] { DataType };
            }
        }

        public Id ElementId { get { return _point.ElementId; } }

        public bool IsLinked { get { return _point.IsLinked; } }

        public IConnectionPoint Runtime { get { return _point; } }

        public Point Position
        {
            get
            {
                return _position;
            }
            set
            {
                // Rounds first, so 10.256 becomes 10.26. Starting from (10, 20), a move to (10.15,
                // 20.1) stays within 0.2 on both axes and is ignored. A move to (10.3, 20) differs
                // by 0.3 on X and is stored.
                value = new Point(Math.Round(value.X, 2), Math.Round(value.Y, 2));
                if (Math.Abs(_position.X - value.X) > 0.2 || Math.Abs(_position.Y - value.Y) > 0.2)
                {
                    Set(_position, value, position => _position = position);
                    // RelativeY is derived from the position, so it is announced too.
                    OnPropertyChanged(() => RelativeY);
                }
            }
        }

        public double RelativeY
        {
            // Offset from the parent element: a point at Y 50 on an element at Y 30 gives 20.
            get { return _position.Y - Element.Position.Y; }
            set { }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Element, Name);
        }

        public string Description { get { return _description; } set { Set(_description, value, description => _description = description); } }
        public string ShortName { get; private set; }
        public virtual bool IsVisible
        {
            get
            {
                return Point<IConnectionPoint>().IsVisible;
            }
            set
            {
                // ApplyValue is given to Set as a follow-up, so the stored value is brought in
                // line with the new visibility.
                Set(Point<IConnectionPoint>().IsVisible, value, isVisible => Point<IConnectionPoint>().IsVisible = isVisible, _ => ApplyValue());
            }
        }

        private void ApplyValue()
        {
            // Visible points are cleared, and hidden points with no value get the default. A
            // hidden point that already has a value keeps it.
            if (IsVisible)
                _point.Value = null;
            else if (_point.Value == null)
                _point.Value = GetDefault();
            OnPropertyChanged(() => Value);
        }

        protected virtual Value GetDefault()
        {
            // Any has no default, so such a point stays null; every other type uses the runtime
            // default for the current type.
            return CurrentDataType == Datatype.Any ? null : Value.GetDefault(CurrentDataType);
        }

        public bool IsInverted
        {
            get
            {
                return _point.IsInverted;
            }
            set
            {
                Set(_point.IsInverted, value, isInverted => _point.IsInverted = isInverted);
            }
        }
        public bool CanInvert { get { return _point.CanInvert; } }
        public bool CanEditValue { get { return _point.CanEditValue; } }
        private bool _isActive = true;

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                Set(IsActive, value, active => _isActive = active);
            }
        }

        public void DataTypeChanged()
        {
            OnPropertyChanged(() => DataType);
        }

        #endregion
    }
}
