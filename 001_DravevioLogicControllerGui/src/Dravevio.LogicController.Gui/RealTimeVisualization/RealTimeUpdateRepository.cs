/*
 * Flattened repository of all top-level runtime elements plus every element nested inside
 * composites at any depth. It maps each nested element to the id of its outermost composite.
 * GetNotifier returns that composite id, or the element's own id when it is not nested.
 */
namespace Dravevio.LogicController.Gui.RealTimeVisualization
{
    using System.Collections.Generic;
    using System.Linq;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Extensions;

    public class RealTimeUpdateRepository : ObjectRepository
    {
        private readonly Dictionary<Id, Id> _compositeInfo = new Dictionary<Id, Id>();

        public RealTimeUpdateRepository(IObjectRepository repository)
        {
            this.AddRange(repository.GetAll<IVisualRuntimeElement>());

            var composites = repository.GetAll<IVisualRuntimeElement>().Where(element => element.Runtime is IComposite).Select(element => (IComposite)element.Runtime).ToList();
            this.RecursiveCollectComposites(composites, null);
        }

        public Id GetNotifier(Id element)
        {
            Id notifier;
            if (_compositeInfo.TryGetValue(element, out notifier))
            {
                return notifier;
            }

            return element;
        }

        private void RecursiveCollectComposites(IEnumerable<IComposite> composites, Id topLevelComposite)
        {
            foreach (var composite in composites)
            {
                // At the top level the composite notifies for itself; recursion passes that id
                // down, so elements two levels deep still map to the outermost composite.
                var notifier = topLevelComposite ?? composite.Id;

                var inRepo = composite.Repository.GetAll<IElement>();

                AddRange(inRepo);

                // Dictionary.Add throws if the same element id is collected twice.
                inRepo.Foreach(element => _compositeInfo.Add(element.Id, notifier));

                this.RecursiveCollectComposites(composite.Repository.GetAll<IComposite>(), notifier);
            }
        }
    }
}
