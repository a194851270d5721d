/*
 * Produces the downloadable form of a layout by copying all source objects into a new repository,
 * then replacing markers and flattening composites there. Removals happen only in the target
 * repository.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Download
{
    public class DownloadLayoutComposer
    {
        private readonly IObjectRepository _source;
        private readonly IObjectRepository _target = new ObjectRepository();

        public DownloadLayoutComposer(IObjectRepository source)
        {
            _source = source;
        }

        public IObjectRepository Repository => _target;

        /// <summary>
        /// Markers are replaced before composites are flattened; call Compose before reading
        /// elements or links.
        /// </summary>
        public DownloadLayoutComposer Compose()
        {
            _target.AddRange(_source.GetAll());
            new MarkerReplacer(_target).Replace();
            new CompositeReplacer(_target).Replace();
            return this;
        }

        public List<IElement> GetElements()
        {
            return _target.GetAll<IElement>().ToList();
        }

        public List<ILink> GetLinks()
        {
            return _target.GetAll<ILink>().ToList();
        }
    }
}
