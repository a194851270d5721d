/*
 * Wraps a given runtime converter, or a new one made with the name, as a visual element.
 */
namespace Dravevio.LogicController.Gui.Elements
{
    public partial class ConverterElement
    {
        public ConverterElement(string name, Circuitry.ConverterElement runtime = null)
            : base(runtime ?? new Circuitry.ConverterElement(name))
        {
        }
    }
}
