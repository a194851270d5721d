/*
 * Presents several selected external elements as one object for the property grid. The base class
 * receives only those elements that are also runtime elements, while this class keeps the full
 * list for datapoint queries. Datatype and connection point come from the first element. The
 * subtype is the shared value when all elements agree, otherwise a shared placeholder. Notify
 * raises a change for DatapointSubtype so the grid rereads it.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System.Collections.Generic;
    using System.Linq;

    using Dravevio.LogicController.Gui.Elements;

    public class SelectionExternalRuntimeObject : SelectionRuntimeObject, IVisualExternalElement
    {
        /// <summary>
        /// A single shared placeholder returned when the selected subtypes differ, so callers can
        /// detect it by reference; its ToString yields its empty Name.
        /// </summary>
        internal static readonly IDatapointSubtype DifferentSubTypes = new DifferentSubTypeDummy();

        private readonly IEnumerable<IVisualExternalElement> _elements;

        public SelectionExternalRuntimeObject(IEnumerable<IVisualExternalElement> elements, IPropertyGridContext context)
            : base(elements.OfType<IVisualRuntimeElement>(), context)
        {
            _elements = elements;
        }

        public IDatapointType DatapointType
        {
            get
            {
                // Only the first element is consulted, and First throws if the selection is empty.
                return _elements.First().DatapointType;
            }
        }

        public IDatapointSubtype DatapointSubtype
        {
            get
            {
                // Interface-typed == compares references, so with subtypes A, A, B the placeholder
                // is returned, while A, A returns A.
                if (_elements.All(e => e.DatapointSubtype == _elements.First().DatapointSubtype))
                {
                    return _elements.First().DatapointSubtype;
                }

                return DifferentSubTypes;
            }

            set
            {
                throw new System.NotImplementedException();
            }
        }

        public IVisualConnectionPoint ConnectionPoint
        {
            get
            {
                return _elements.First().ConnectionPoint;
            }
        }

        public bool OnlyInElementsSelected
        {
            get
            {
                // Also true for an empty selection, since All holds when there are no elements.
                return _elements.All(e => e is InElement);
            }
        }

        public void Notify()
        {
            this.OnPropertyChanged("DatapointSubtype");
        }

        private class DifferentSubTypeDummy : IDatapointSubtype
        {
            public string Name
            {
                get
                {
                    return string.Empty;
                }
            }

            public string Text
            {
                get
                {
                    return string.Empty;
                }
            }

            public uint Number
            {
                get
                {
                    return 0;
                }
            }

            /// <summary>
            /// MainType is never assigned, so it stays null.
            /// </summary>
            public IDatapointType MainType { get; private set; }

            public override string ToString()
            {
                return this.Name;
            }
        }
    }
}
