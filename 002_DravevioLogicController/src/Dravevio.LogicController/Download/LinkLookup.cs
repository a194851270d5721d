/*
 * Indexes every link in the repository once, at construction time. Each input point maps to the
 * single link feeding it, and each output point maps to all links leaving it. Lookups for points
 * with no link return null or an empty sequence. Links added to the repository afterwards are not
 * seen.
 */
namespace Dravevio.LogicController.Download
{
    using System.Collections.Generic;
    using System.Linq;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;

    public class LinkLookup
    {
        private readonly Dictionary<Id, ILink> _inMappings = new Dictionary<Id, ILink>();
        private readonly Dictionary<Id, List<ILink>> _outMappings = new Dictionary<Id, List<ILink>>();
        
        public LinkLookup(IObjectRepository repository)
        {
            repository.GetAll<ILink>()
                      .Foreach(link =>
                                   {
                                       // Add throws if two links share an input point, so
                                       // construction fails when an input has more than one link.
                                       _inMappings.Add(link.InPoint.Id, link);

                                       List<ILink> links;
                                       if (!_outMappings.TryGetValue(link.OutPoint.Id, out links))
                                       {
                                           links = new List<ILink>();
                                           _outMappings.Add(link.OutPoint.Id, links);
                                       }
                                       links.Add(link);
                                   });
        }

        public ILink GetLink(IInPoint inPoint)
        {
            ILink link;
            return _inMappings.TryGetValue(inPoint.Id, out link)
                       ? link
                       : null;
        }

        public IEnumerable<ILink> GetLinks(IOutPoint outPoint)
        {
            List<ILink> links;
            // Returns the stored list itself, not a copy.
            return _outMappings.TryGetValue(outPoint.Id, out links)
                       ? links
                       : Enumerable.Empty<ILink>();
        }
    }
}
