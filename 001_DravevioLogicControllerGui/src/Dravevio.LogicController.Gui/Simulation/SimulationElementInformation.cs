/*
 * Collects the SimulationElementData entries of one visual element and forwards the calculation
 * and reset calls to each of them.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Elements;
    using Extensions;
    using Dravevio.LogicController.Extensions;

    public class SimulationElementInformation : NotificationObject, ISimulationElementInformation
    {
        private readonly ObservableCollection<SimulationElementData> _items;

        public IEnumerable<SimulationElementData> Items
        {
            get { return _items; }
        }

        public bool HasInformation { get; set; }

        public void NotCalculated()
        {
            if(HasInformation) _items.Foreach(data => data.NotCalculated());
        }

        public void Calculated()
        {
            if(HasInformation) _items.Foreach(data => data.Calculated());
        }

        public void Reset()
        {
            if(HasInformation) _items.Foreach(data => data.Reset());
        }

        public SimulationElementInformation(IVisualRuntimeElement element)
        {
            var persistable = element.RuntimeDataProvider;
            if(persistable == null) return;
            var list = persistable.Persistables.ToList();
            // With no runtime data provider, or no user-visible persistable, HasInformation stays
            // false and the collection stays null, and the guarded methods above then do nothing.
            if(!list.Any(data => data.IsUserVisible)) return;

            HasInformation = true;
            // Once any persistable is user-visible, every persistable gets an entry, whether
            // visible or not.
            _items = new ObservableCollection<SimulationElementData>(list.Select(data => new SimulationElementData(persistable, data.Key, data.Type)));
        }
    }
}
