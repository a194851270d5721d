/*
 * Wraps a circuitry input element and sets up its three editable parameters, one of them typed at
 * run time by the element's datatype.
 */
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Properties;
using InElementObject = Dravevio.LogicController.Circuitry.InElement;

namespace Dravevio.LogicController.Gui.Elements
{
    public partial class InElement
    {
        /// <summary>
        /// The datatype argument only reaches a newly made runtime object; a runtime passed in is
        /// used as it is.
        /// </summary>
        public InElement(string name, InElementObject runtime = null, Datatype datatype = Datatype.OneBit)
            : base(runtime ?? new InElementObject(name, null, datatype))
        {
            var inElement = TypedRuntime<InElementObject>();
            // MakeType builds the VisualCircuityParameter type for DataType, and its first public
            // constructor is invoked, so that constructor must take these ten arguments in this
            // order; the range runs from the datatype's min to its max.
            InitialValue = (IVisualParameter)typeof(VisualCircuityParameter<>).MakeType(DataType).GetConstructors().First()
                .Invoke(new[]
                {
                    inElement.InitialValue, ElementText.InElementInitialValueParameterName, true,
                    ElementText.InElementInitialValueParameterDescription, Value.Min(DataType), Value.Max(DataType), this, null, null, null
                });
            SetInitialValue = new VisualCircuityParameter<bool>(inElement.SetInitialValue, ElementText.InElementSetInitialValueParameterName, true,
                ElementText.InElementSetInitialValueParameterDescription, false, true, this);
            ReadGroupAddress = new VisualParameter<bool>(ReadGroupAddressPredicate, ChangeReadGroupAddress, ElementText.InElementReadGroupAddressParameterName, this,
                true, ElementText.InElementReadGroupAddressParameterDescription);
        }
    }
}
