/*
 * Builds the visual constant over a given or a newly made runtime constant. It wraps the runtime
 * value as an editable parameter bounded by its data type and adds a SubType parameter kept in
 * this object's own field.
 */
using System;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Elements
{
    public partial class ConstantElement<T>
    {
        public ConstantElement(string name, Circuitry.ConstantElement<T> runtime = null, Datatype datatype = Datatype.Any)
            : base(runtime ?? new Circuitry.ConstantElement<T>(name, null, datatype))
        {
            // The minimum and maximum come from Value.Min and Value.Max for DataType; the casts to
            // T throw if they return another type.
            ConstantValue = new VisualCircuityParameter<T>(TypedRuntime<Circuitry.ConstantElement<T>>().ConstantValue, ElementText.ConstantElementValueParameterName, true,
                ElementText.ConstantElementValueParametersDescription, (T)Value.Min(DataType), (T)Value.Max(DataType), this);
            SubType = new VisualParameter<uint?>(() => _subType, subType => _subType = subType, "SubType", this, false);
        }
    }
}
