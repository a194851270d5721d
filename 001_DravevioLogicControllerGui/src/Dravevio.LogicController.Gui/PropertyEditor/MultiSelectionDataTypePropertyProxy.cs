/*
 * Lets the property grid set one datapoint subtype on every element of an external-runtime
 * multi-selection. The Value setter builds one ChangeDatapointSubtypeCommand per selected element.
 * It wraps them in a MultiSelectionCommand, takes the command's description arguments from
 * MakeUndoDescriptionArguments, and executes it. The constructor redirects each element and calls
 * the selection's Notify whenever an element's DatapointSubtype changes, so the shown Value
 * follows the elements.
 */
using System.Collections.Generic;
using System.Threading;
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
    public class MultiSelectionDataTypePropertyProxy : PropertyGridNotificationObject, IValueProxy
    {
        private readonly SelectionExternalRuntimeObject _element;
        private readonly IPropertyGridContext _context;

        public MultiSelectionDataTypePropertyProxy(SelectionExternalRuntimeObject element, IPropertyGridContext context)
        {
            _element = element;
            _context = context;

            _element.Elements.Foreach(e => base.Redirect(e));
            _element.Elements.Foreach(e => Redirect(e, _ => _element.Notify(), "DatapointSubtype"));
        }

        #region Implementation of IValueProxy

        public bool? IsVisible
        {
            get
            {
                return default(bool?);
            }
            set
            {
            }
        }

        public Datatype CurrentDataType
        {
            get { return default(Datatype); }
        }

        public object Value
        {
            get { return _element.DatapointSubtype; }
            set
            {
                // This is a direct cast: a value that is not an IDatapointSubtype throws
                // InvalidCastException, while null passes through.
                var theValue = (IDatapointSubtype)value;

                // The EmptySubtype sentinel from DataTypePropertyProxy is mapped to null here, so
                // each command receives null rather than the sentinel object.
                var commands =
                    _element.Elements.Select<IVisualRuntimeElement, ChangeDatapointSubtypeCommand>(
                        ele =>
                            _context.CommandCreator.Create<ChangeDatapointSubtypeCommand, IVisualRuntimeElement, IDatatypeQueryProvider, IDatapointSubtype>
                                (ele, _context.DatatypeQueryProvider, ReferenceEquals(theValue, DataTypePropertyProxy.EmptySubtype) ? null : theValue));

                var multiSelectionCommand = _context.CommandCreator.Create<MultiSelectionCommand, IEnumerable<IUndoableCommand>,System.Linq.Expressions.Expression<System.Func<string>>, object[]>
                    (commands, () => CommandText.MultipleChangeProperty, MakeUndoDescriptionArguments(theValue).ToArray());

                multiSelectionCommand.CanExecute();
                multiSelectionCommand.Execute();
            }
        }
        /// <summary>
        /// Yields four arguments in order: the subtype property label, the selected count in words
        /// for the current UI culture (3 becomes "three" in English), the pluralized in- or
        /// out-element name chosen by OnlyInElementsSelected, and the chosen subtype's name or, for
        /// the empty sentinel, the datapoint type's name.
        /// </summary>
        private IEnumerable<object> MakeUndoDescriptionArguments(IDatapointSubtype theValue)
        {
            yield return CommandText.SubtypeProperty;
            yield return _element.Count.ToWords(Thread.CurrentThread.CurrentUICulture);
            yield return _element.OnlyInElementsSelected ? ElementText.InElementName.Pluralize() : ElementText.OutElementName.Pluralize();

            yield return !ReferenceEquals(theValue, DataTypePropertyProxy.EmptySubtype)
                             ? theValue.Name
                             : _element.DatapointType.Name;
        }

        public bool CanEditValue
        {
            get { return default(bool); }
        }

        public bool CanEditVisibility
        {
            get { return default(bool); }
        }

        #endregion
    }
}
