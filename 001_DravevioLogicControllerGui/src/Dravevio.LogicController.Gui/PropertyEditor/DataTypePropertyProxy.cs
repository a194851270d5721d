/*
 * Exposes an external element's datapoint subtype as one property-grid entry with a custom subtype
 * editor. Reads and writes go through a value proxy taken from the grid context.
 * DataTypeValueProxy writes by running ChangeDatapointSubtypeCommand. A placeholder subtype stands
 * for no subtype, so the value and the choice list hold no null, and the placeholder is turned
 * back into null before the command runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
using Dravevio.LogicController.Gui.PropertyEditor.Editors;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class DataTypePropertyProxy : NotificationObject
    {
        private readonly IVisualExternalElement _element;
        private readonly IValueProxy _valueProxy;

        public DataTypePropertyProxy(IVisualExternalElement element, IPropertyGridContext context)
        {
            _element = element;
            _valueProxy = context.ValueProxyCreator.Create(element);

            Redirect(element);
            // The element raises DatapointSubtype while this class exposes DataPointSubType, so
            // that change is forwarded under the grid's property name.
            Redirect(element, _ => OnPropertyChanged("DataPointSubType"), "DatapointSubtype");
        }

        /// <summary>
        /// Placeholder for no subtype, with an empty name and text and number 0. SubTypeDummy does
        /// not override Equals, so checks against it compare by reference.
        /// </summary>
        internal static readonly IDatapointSubtype EmptySubtype = new SubTypeDummy();

        [Editor(typeof(SubTypesEditor), typeof(SubTypesEditor))]
        [DataSubTypesCategory]
        [PropertyOrder(1)]
        [LocalizableDisplayName("PropertyEditorText.DataSubTypesDisplayName")]
        [LocalizableDescription("PropertyEditorText.DataSubTypesDescription")]
        public IDatapointSubtype DataPointSubType
        {
            get { return (IDatapointSubtype)_valueProxy.Value; }
            set { _valueProxy.Value = value; }
        }

        /// <summary>
        /// Returns the placeholder first, then the subtypes of the element's datapoint type ordered
        /// by Number. With no datapoint type, the list holds only the placeholder.
        /// </summary>
        public IEnumerable<IDatapointSubtype> GetAvailableSubTypes()
        {
            var subtypes = new List<IDatapointSubtype> { EmptySubtype };

            if (_element.DatapointType != null)
            {
                subtypes.AddRange(_element.DatapointType.Subtypes.OrderBy(subtype => subtype.Number));
            }

            return subtypes;
        }

        public class DataTypeValueProxy : NotificationObject, IValueProxy
        {
            private readonly IVisualExternalElement _element;
            private readonly ICommandCreator _commandCreator;
            private readonly IDatatypeQueryProvider _datatypeQueryProvider;

            public DataTypeValueProxy(IVisualExternalElement element, IPropertyGridContext context)
            {
                // A null element is replaced by an empty element, so the Value getter still
                // returns the placeholder.
                _element = element ?? new EmptyExternalElement();
                _commandCreator = context.CommandCreator;
                _datatypeQueryProvider = context.DatatypeQueryProvider;
            }

            /// <summary>
            /// Only Value is supported, and the other members throw NotSupportedException.
            /// </summary>
            public bool? IsVisible
            {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }

            public Datatype CurrentDataType{get { throw new NotSupportedException(); }}

            public object Value
            {
                get { return _element.DatapointSubtype ?? EmptySubtype; }
                set
                {
                    // A value that is not an IDatapointSubtype throws InvalidCastException. The
                    // placeholder becomes null, which clears the subtype.
                    var subType = (IDatapointSubtype)value;
                    subType = subType == EmptySubtype ? null : subType;

                    var command = _commandCreator.Create<ChangeDatapointSubtypeCommand, IVisualRuntimeElement, IDatatypeQueryProvider, IDatapointSubtype>((IVisualRuntimeElement)_element, _datatypeQueryProvider, subType);
                    // The command runs only if CanExecute succeeds. Otherwise the assignment is
                    // dropped without feedback.
                    if (command.CanExecute().Success)
                    {
                        command.Execute();
                    }
                }
            }

            public bool CanEditValue
            {
                get { throw new NotSupportedException(); }
            }

            public bool CanEditVisibility
            {
                get { throw new NotSupportedException(); }
            }
        }

        /// <summary>
        /// Element with an empty name, no datapoint type or connection point, and a settable
        /// subtype.
        /// </summary>
        private class EmptyExternalElement : IVisualExternalElement
        {
            public string Name
            {
                get { return string.Empty; }
            }

            public IDatapointType DatapointType
            {
                get { return null; }
            }

            public IDatapointSubtype DatapointSubtype { get; set; }

            public IVisualConnectionPoint ConnectionPoint
            {
                get { return null; }
            }
        }

        private class SubTypeDummy : IDatapointSubtype
        {
            public string Name
            {
                get { return string.Empty; }
            }

            public string Text
            {
                get { return string.Empty; }
            }

            public uint Number
            {
                get { return 0; }
            }

            /// <summary>
            /// Never assigned, so always null.
            /// </summary>
            public IDatapointType MainType { get; private set; }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
