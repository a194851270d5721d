/*
 * Presents one parameter shared by a multi-selection in the property grid. It keeps a list of all
 * matching parameters taken at construction and reports a value only when they agree. Value edits
 * go through one MultiSelectionCommand of ChangeProperty commands, and failures are rethrown as an
 * ArgumentException carrying the parameter's allowed range. Visibility is read and written
 * directly on the parameters. Subclasses override Value and reuse the protected fields and
 * RaiseChangedEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Properties;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class MultiSelectionParameterValueProxy : PropertyGridNotificationObject, IParameterValueProxy
    {
        protected readonly IVisualParameter _parameter;
        protected readonly IPropertyGridContext _context;
        private readonly SelectionRuntimeObject _parentSelectionObject;
        protected readonly IList<IVisualParameter> _allParams;

        public MultiSelectionParameterValueProxy([NotNull] IVisualParameter parameter, IPropertyGridContext context, SelectionRuntimeObject parentSelectionObject)
        {
            _parameter = parameter;
            _context = context;
            _parentSelectionObject = parentSelectionObject;

            // The list is a snapshot; reads use it, while the Value setter queries the selection
            // again.
            _allParams = parentSelectionObject.GetParametersFor(parameter).ToList();
            _allParams.Foreach(Redirect);
            // Each parameter is redirected, and its IsVisible change also raises this proxy's
            // change events.
            _allParams.Foreach(p => Redirect(p, _ => RaiseChangedEvents(), "IsVisible"));
        }

        public bool? IsVisible
        {
            get
            {
                // Returns true only when every parameter is visible, and false otherwise; it never
                // returns null.
                return _allParams.All(p => p.IsVisible);
            }
            set
            {
                // The value must be non-null. Each parameter is assigned directly, with no
                // command, so this change is not recorded through the command creator.
                _allParams.Foreach(p => p.IsVisible = value.Value);
            }
        }

        /// <summary>
        /// Uses the first generic type argument of the parameter's runtime type; a non-generic type
        /// makes First throw.
        /// </summary>
        public Type ValueType { get { return _parameter.GetType().GetGenericArguments().First(); } }

        public virtual object Value
        {
            get
            {
                // With values 5, 5 and 5 this returns 5; with 5 and 7, or any null, it returns
                // null.
                return _allParams.All(p => p.Value != null && p.Value.Equals(_parameter.Value)) ? _parameter.Value : null;
            }
            set
            {
                var commands = _parentSelectionObject.GetParametersFor(_parameter).Select(ip => ChangeProperty.CreateCommand(_context.CommandCreator, ip.Value, value, (old, @new) =>
                {
                    using(_context.CommandCreator.SuppressUndoManager())
                        ip.Value = @new;
                },true));
                // The lazy commands run inside this try, so errors from creating or applying
                // values are caught here too.
                try
                {
                    var command = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>, Expression<Func<string>>, object[]>(commands, () => CommandText.MultipleChangeProperty, new object[] { CommandText.ValueProperty, _parentSelectionObject.Count, _parameter.Name, value });
                    if(command.CanExecute().Success)
                        command.Execute();
                }
                catch(Exception e)
                {
                    // Any failure is rethrown as an ArgumentException whose message formats
                    // ValidValueHint with MinValue and MaxValue, read by reflection; the
                    // parameter's type must expose both properties.
                    throw new ArgumentException(string.Format(CommandText.ValidValueHint, _parameter.GetType().GetProperty("MinValue").GetValue(_parameter, new object[] { }), _parameter.GetType().GetProperty("MaxValue").GetValue(_parameter, new object[] { })), e);
                }
                RaiseChangedEvents();

            }
        }

        /// <summary>
        /// Same rule as IsVisible: editable only when all parameters are visible.
        /// </summary>
        public bool CanEditValue
        {
            get
            {
                return _allParams.All(p => p.IsVisible);
            }
        }

        public bool CanEditVisibility { get { return false; } }

        public Datatype CurrentDataType { get { return default(Datatype); } }

        /// <summary>
        /// Protected so the color subclass can notify the grid after its own setter.
        /// </summary>
        protected void RaiseChangedEvents()
        {
            OnPropertyChanged(() => IsVisible);
            OnPropertyChanged(() => CanEditValue);
            OnPropertyChanged(() => Value);
        }

        public IVisualParameter Parameter { get { return _parameter; } }
    }
}
