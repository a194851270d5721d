/*
 * Wraps a circuitry output element and sets up six property-grid parameters read from it; three of
 * them have change handlers that run from the parameters' callbacks and once more at the end of
 * construction.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Properties;
using CircuitryOutElement = Dravevio.LogicController.Circuitry.OutElement;

namespace Dravevio.LogicController.Gui.Elements
{
    public partial class OutElement
    {
        /// <summary>
        /// As with the input element, datatype is used only when no runtime is passed.
        /// </summary>
        public OutElement(string name, CircuitryOutElement runtime = null, Datatype datatype = Datatype.OneBit)
            : base(runtime ?? new CircuitryOutElement(name, null, datatype))
        {
            var outElement = TypedRuntime<CircuitryOutElement>();
            WriteBehavior = new VisualCircuitryEnumParameter<OutputWriteBehavior>(outElement.WriteBehavior, ElementText.OutElementWriteBehaviorParameterName,
                true, ElementText.OutElementWriteBehaviorParameterDescription, this, state => WriteBehaviorChanged(state));
            ChangeDefinedIn = new VisualCircuitryEnumParameter<ChangeDefined>(outElement.ChangeDefinedIn, ElementText.OutElementChangeDefinedInParameterName,
                true, ElementText.OutElementChangeDefinedInParameterDescription, this, state => ChangeDefinedInChanged(state));
            // Built by reflection like the input element's initial value, so the first public
            // constructor must accept these ten arguments.
            ChangeValueAbsolute = (IVisualParameter)typeof(VisualCircuityParameter<>).MakeType(DataType).GetConstructors().First()
                .Invoke(new[]
                {
                    outElement.ChangeValueAbsolute, ElementText.OutElementChangeValueAbsoluteParameterName, true,
                    ElementText.OutElementChangeValueAbsoluteParameterDescription, Value.Min(DataType), Value.Max(DataType), this, null, null, null
                });
            ChangeValueRelative = new VisualCircuitryEnumParameter<ChangeValueRelative>(outElement.ChangeValueRelative, ElementText.OutElementChangeValueRelativeParameterName,
                true, ElementText.OutElementChangeValueRelativeParameterDescription, this);
            // The change callback goes in the tenth argument, the slot passed as null for the
            // absolute value.
            CyclicSending = new VisualCircuityParameter<bool>(outElement.CyclicSending, ElementText.OutElementCyclicSendingParameterName, true,
                ElementText.OutElementCyclicSendingParameterDescription, false, true, this, null, null, _ => CyclicSendingChanged());
            CyclicTime = new VisualCircuityParameter<TimeSpan>(outElement.CyclicTime, ElementText.OutElementCyclicTimeParameterName, true,
                ElementText.OutElementCyclicTimeParameterDescription, TimeSpan.Zero, TimeSpan.MaxValue, this);
            // Runs only after all six parameters are assigned: each handler is called once with
            // the loaded value and false, whereas the callbacks pass only the new state.
            ChangeDefinedInChanged(ChangeDefinedIn.Value, false);
            WriteBehaviorChanged(WriteBehavior.Value, false);
            CyclicSendingChanged(false);
        }
    }
}
