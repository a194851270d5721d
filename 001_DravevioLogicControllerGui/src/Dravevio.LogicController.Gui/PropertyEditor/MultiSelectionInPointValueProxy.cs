/*
 * Edits one input point across a multi-selection of runtime elements, using a representative point
 * and GetInsFor to find the matching input of every selected element. A visibility change or a
 * value change becomes one command per matching input. These are wrapped in a
 * MultiSelectionCommand with a four-part description and executed together. After either change,
 * and whenever any matching input reports an IsVisible change, RaiseChangedEvents tells the grid
 * to re-read IsVisible, CanEditValue and Value, because editability depends on visibility. All is
 * a list taken once in the constructor and is not refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;
using Humanizer;
using System.Linq;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class MultiSelectionInPointValueProxy : PropertyGridNotificationObject, IValueProxy
    {
        /// <summary>
        /// Representative point whose values stand in for the whole selection in Value, DataType,
        /// CurrentDataType and the edit flags.
        /// </summary>
        private readonly IVisualInPoint _wrapperPoint;
        private readonly IPropertyGridContext _context;
        private readonly SelectionRuntimeObject _parentSelectionObject;

        public IList<IVisualInPoint> All { get; private set; }

        public MultiSelectionInPointValueProxy(IVisualInPoint visualInWrapperPoint, IPropertyGridContext context, SelectionRuntimeObject parentSelectionObject)
        {
            _wrapperPoint = visualInWrapperPoint;
            _context = context;
            _parentSelectionObject = parentSelectionObject;

            _parentSelectionObject.GetInsFor(_wrapperPoint).Foreach(point => base.Redirect(point));
            _parentSelectionObject.GetInsFor(_wrapperPoint).Foreach(point => Redirect(point, _ => RaiseChangedEvents(), "IsVisible"));

            All = _parentSelectionObject.GetInsFor(_wrapperPoint).ToList();
        }

        #region Implementation of IValueProxy

        public bool? IsVisible
        {
            get
            {
                // Returns null for a mixed selection: with three matching inputs of which two are
                // visible and one hidden, the grid gets null instead of true or false.
                if (!_parentSelectionObject.GetInsFor(_wrapperPoint).All(@in =>
                                                                         @in.IsVisible == _wrapperPoint.IsVisible))
                {
                    return null;
                }
                return _wrapperPoint.IsVisible;
            }
            set
            {
                // value.Value inside the selector needs a non-null value; with null, building the
                // commands throws InvalidOperationException.
                var commands = _parentSelectionObject.GetInsFor(_wrapperPoint)
                    .Select<IVisualInPoint, ChangeVisibilityCommand>(ip => _context.CommandCreator.CreateWithMessageBus
                        <ChangeVisibilityCommand, IVisualConnectionPoint, bool, Layout, ICommandCreator, IDatatypeQueryProvider>
                        (ip, value.Value, _context.GetLayout(), _context.CommandCreator, _context.DatatypeQueryProvider));

                var multiSelectionCommand = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, System.Linq.Expressions.Expression<System.Func<string>>, object[]>
                    (
                        commands,
                        () => CommandText.MultipleChangeProperty,
                        new object[]
                        {
                            CommandText.VisibilityProperty,
                            _parentSelectionObject.Count,
                            _wrapperPoint.Name,
                            value
                        });

                multiSelectionCommand.CanExecute();
                multiSelectionCommand.Execute();

                // Raised after execution so the grid picks up the new visibility and the
                // editability that follows from it.
                RaiseChangedEvents();
            }
        }

        protected void RaiseChangedEvents()
        {
            OnPropertyChanged(() => IsVisible);
            OnPropertyChanged(() => CanEditValue);
            OnPropertyChanged(() => Value);
        }

        public Type DataType
        {
            // Runtime type of the representative point's value, or null when that value is null.
            get { return _wrapperPoint.Value == null ? null : _wrapperPoint.Value.GetType(); }
        }

        public Datatype CurrentDataType
        {
            get { return _wrapperPoint.CurrentDataType; }
        }

        public virtual object Value
        {
            get { return _wrapperPoint.DisplayValue; }
            set
            {
                // Only inputs whose DisplayValue differs are changed, but != on object compares
                // references, so a separately boxed equal value such as another boxed 5 still
                // counts as different.
                var commands =
                    _parentSelectionObject.GetInsFor(_wrapperPoint).Where(p => p.DisplayValue != value).Select
                        <IVisualInPoint, ChangePropertyCommand<object>>(
                            ip =>
                                ChangeProperty.CreateCommand(
                                    _context.CommandCreator,
                                    ip.DisplayValue,
                                    value,
                                    (o, val) => ip.DisplayValue = val,
                                    true));

                var multiSelectionCommand = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, System.Linq.Expressions.Expression<System.Func<string>>, object[]>
                    (
                        commands,
                        () => CommandText.MultipleChangeProperty,
                        new object[]
                        {
                            CommandText.ValueProperty,
                            _parentSelectionObject.Count,
                            _wrapperPoint.Name,
                            value
                        });

                multiSelectionCommand.CanExecute();
                multiSelectionCommand.Execute();

                RaiseChangedEvents();
            }
        }

        public bool CanEditValue
        {
            // Editable only while the representative point is hidden and allows editing, so a
            // visible point gives false whatever its CanEditValue says.
            get { return !_wrapperPoint.IsVisible && _wrapperPoint.CanEditValue; }
        }

        public bool CanEditVisibility
        {
            get { return _wrapperPoint.CanEditVisibility; }
        }

        /// <summary>
        /// Exposes the selection that the matching inputs were gathered from.
        /// </summary>
        public SelectionRuntimeObject Parent
        {
            get { return _parentSelectionObject; }
        }

        #endregion
    }
}
