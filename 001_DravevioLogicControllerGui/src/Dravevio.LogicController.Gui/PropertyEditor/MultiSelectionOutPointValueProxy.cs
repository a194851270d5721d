/*
 * Presents one output point of a multi-selection in the property grid and writes edits to every
 * matching output of the selection. Visibility, value and time edits each follow the same path.
 * One command is built per output returned by GetOutsFor, the commands are wrapped in a
 * MultiSelectionCommand with a formatted description, and that command is executed. Afterwards
 * RaiseChangedEvents refreshes all dependent grid properties. Reads of IsVisible and Time give a
 * value only when the selected outputs agree, while Value and CanEditValue reflect only the
 * wrapped point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class MultiSelectionOutPointValueProxy : PropertyGridNotificationObject, IOutPointValueProxy
    {
        private readonly IVisualOutPoint _wrapperPoint;
        private readonly IPropertyGridContext _context;
        private readonly SelectionRuntimeObject _parentSelectionObject;

        public MultiSelectionOutPointValueProxy(IVisualOutPoint visualInWrapperPoint, IPropertyGridContext context, SelectionRuntimeObject parentSelectionObject)
        {
            _wrapperPoint = visualInWrapperPoint;
            _context = context;
            _parentSelectionObject = parentSelectionObject;

            // Each matching output is passed to Redirect twice: once with defaults, and once so
            // that its IsVisible change raises this proxy's own change events.
            _parentSelectionObject.GetOutsFor(_wrapperPoint).Foreach(point => Redirect(point));
            _parentSelectionObject.GetOutsFor(_wrapperPoint).Foreach(point => Redirect(point, _ => RaiseChangedEvents(), "IsVisible"));
        }

        #region IOutPointValueProxy Members

        public bool? IsVisible
        {
            get
            {
                // All outputs share the wrapped point's visibility, which is returned; mixed
                // visibility gives null, the grid's indeterminate state.
                return _parentSelectionObject.GetOutsFor(_wrapperPoint).All(@in => @in.IsVisible == _wrapperPoint.IsVisible) ? _wrapperPoint.IsVisible : (bool?)null;
            }
            set
            {
                // The value must be non-null, since .Value on a null bool? throws. One
                // ChangeVisibilityCommand is created per output, with the current layout and
                // datatype provider.
                var commands = _parentSelectionObject.GetOutsFor(_wrapperPoint).Select(ip => _context.CommandCreator.CreateWithMessageBus<ChangeVisibilityCommand, IVisualConnectionPoint, bool, Layout, ICommandCreator, IDatatypeQueryProvider>(ip, value.Value, _context.GetLayout(), _context.CommandCreator, _context.DatatypeQueryProvider));
                // The outputs' commands are bundled into one MultiSelectionCommand; the object
                // array holds the arguments for the MultipleChangeProperty text: property name,
                // selection count, point name and new value.
                var command = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, Expression<Func<string>>, object[]>(commands, () => CommandText.MultipleChangeProperty, new object[] { CommandText.VisibilityProperty, _parentSelectionObject.Count, _wrapperPoint.Name, value });
                command.CanExecute();
                command.Execute();
                RaiseChangedEvents();
            }
        }

        /// <summary>
        /// All four properties are raised together because they depend on each other; CanEditValue,
        /// for example, follows IsVisible.
        /// </summary>
        private void RaiseChangedEvents()
        {
            OnPropertyChanged(() => IsVisible);
            OnPropertyChanged(() => CanEditValue);
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => Time);
        }

        public Datatype CurrentDataType { get { return _wrapperPoint.CurrentDataType; } }

        public object Value
        {
            // Only the wrapped point's value is read, with no check that the other selected
            // outputs agree.
            get { return _wrapperPoint.Value; }
            set
            {
                // Outputs whose Value is already the new value, compared with != on object and so
                // by reference, get no command.
                var commands = _parentSelectionObject.GetOutsFor(_wrapperPoint)
                    .Where(p => p.Value != value)
                    .Select(ip => ChangeProperty.CreateCommand(_context.CommandCreator, ip.Value, value, (o, val) => ip.Value = val, true));
                var command = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, Expression<Func<string>>, object[]>(commands, () => CommandText.MultipleChangeProperty, new object[] { CommandText.ValueProperty, _parentSelectionObject.Count, _wrapperPoint.Name, value });
                command.CanExecute();
                command.Execute();
                RaiseChangedEvents();

            }
        }

        public TimeSpan? Time
        {
            get
            {
                // The first status output serves as reference; its Time is returned only if every
                // status output has the same Time, otherwise null.
                var scp = _parentSelectionObject.GetOutsFor(_wrapperPoint).OfType<IVisualStatusConnectionPoint>().FirstOrDefault();
                return _parentSelectionObject.GetOutsFor(_wrapperPoint).OfType<IVisualStatusConnectionPoint>().All(a => a.Time == scp.Time)
                    ? scp.Time
                    : (TimeSpan?)null;
            }
            set
            {
                // Time edits apply only when the wrapped point is a status point; a null value is
                // written and described as TimeSpan.Zero.
                if(_wrapperPoint is IVisualStatusConnectionPoint)
                {
                    var commands = _parentSelectionObject.GetOutsFor(_wrapperPoint).OfType<IVisualStatusConnectionPoint>()
                        .Select(ip => ChangeProperty.CreateCommand(_context.CommandCreator, ip.Time, value, (o, val) => ip.Time = val ?? TimeSpan.Zero, true));
                    var command = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, Expression<Func<string>>, object[]>(commands, () => CommandText.MultipleChangeProperty, new object[] { CommandText.TimeProperty, _parentSelectionObject.Count, _wrapperPoint.Name, value ?? TimeSpan.Zero });
                    command.CanExecute();
                    command.Execute();
                    RaiseChangedEvents();
                }
            }
        }

        /// <summary>
        /// A value can be edited only while the wrapped point is not visible.
        /// </summary>
        public bool CanEditValue { get { return !Point.IsVisible; } }

        public bool CanEditVisibility { get { return _wrapperPoint.CanEditVisibility; } }

        public IVisualOutPoint Point { get { return _wrapperPoint; } }

        #endregion

    }
}
