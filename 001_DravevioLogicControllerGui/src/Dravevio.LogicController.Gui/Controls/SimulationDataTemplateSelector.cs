/*
 * Chooses the read-only template for data whose Element is a WebOutputElement, and the writable
 * template for every other item.
 */
namespace Dravevio.LogicController.Gui.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Properties;
    using Dravevio.LogicController.Gui.Simulation;

    public class SimulationDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate([NotNull] object item, DependencyObject container)
        {
            // Every item must be a SimulationElementData, or the cast throws.
            var data = (SimulationElementData) item;
            return data.Element is WebOutputElement ? this.ReadOnlyTemplate : this.WritableTemplate;
        }

        public DataTemplate ReadOnlyTemplate { get; set; }

        public DataTemplate WritableTemplate { get; set; }
    }
}
