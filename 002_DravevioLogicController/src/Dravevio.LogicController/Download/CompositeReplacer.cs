/*
 * Flattens composite elements in a repository into their inner objects, rewiring links across each
 * composite boundary. For each composite, its inner objects are copied into the outer repository,
 * and each in or out point's link is joined with the links of its corresponding inner helper
 * element. The helpers, the old links and the composite are then removed. Replace repeats until no
 * composite remains, so composites found inside composites are flattened in later passes.
 */
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Download
{
    public class CompositeReplacer
    {
        private readonly IObjectRepository _repository;

        public CompositeReplacer(IObjectRepository repository)
        {
            _repository = repository;
        }

        public void Replace()
        {
            // The sanity check for IComposite stays disabled for the whole pass, including the
            // recursive calls, while the repository is half rewired.
            using(new RepositorySanityCheck(_repository, typeof(IComposite)).Disabled())
            {
                var composites = _repository.GetAll<IComposite>().ToList();
                if (composites.Any())
                {
                    foreach (var composite in composites)
                    {
                        // Inner objects must be in the outer repository before the lookup is
                        // built, or inner links would not be found.
                        _repository.AddRange(composite.Repository.GetAll());
                        // Rebuilt per composite because the previous iteration added and removed
                        // links.
                        var linkLookup = new LinkLookup(_repository);
                        ReplaceGuiInsAndTheirLinks(composite, linkLookup);
                        ReplaceGuiOutsAndTheirLinks(composite, linkLookup);

                        _repository.Remove(composite.Id);
                    }
                    // Composites copied in from inner repositories are only seen by this next
                    // pass; recursion ends when GetAll finds none.
                    Replace();
                }
            }
        }

        private void ReplaceGuiOutsAndTheirLinks(IComposite composite, LinkLookup linkLookup)
        {
            composite.Outs.Foreach(outPoint =>
            {
                // Looks up the single inner link feeding the helper element's In, which is the
                // composite's real source inside.
                var inOfComposite = linkLookup.GetLink(((CompositeOutPoint) outPoint).CorrespondingElement.In);
                var outLinks = linkLookup.GetLinks(outPoint).ToList();
                if (inOfComposite != null) // found link connected to in
                {
                    var newSource = inOfComposite.OutPoint;
                    // Each outside consumer of the out point gets a direct link from the inner
                    // source; with no inner link, consumers are simply disconnected.
                    _repository.AddRange(outLinks.Select(l => Link.CreakeDownloadFake(newSource, l.InPoint)));
                }
                _repository.Remove(((CompositeOutPoint) outPoint).CorrespondingElement.Id);
                outLinks.Foreach(l => _repository.Remove(l.Id));
                If.NotNull(inOfComposite, () => _repository.Remove(inOfComposite.Id));
            });
        }

        private void ReplaceGuiInsAndTheirLinks(IComposite composite, LinkLookup linkLookup)
        {
            composite.Ins.Foreach(inPoint =>
            {
                // Inner links leaving the helper element's Out lead to the real destinations
                // inside the composite.
                var outOfComposite = linkLookup.GetLinks(((CompositeInPoint) inPoint).CorrespondingElement.Out).ToList();
                var inLink = linkLookup.GetLink(inPoint);
                if (inLink != null) // found link connected to out
                {
                    var newDestination = inLink.OutPoint;
                    // The outside source feeding the in point is linked directly to every inner
                    // destination, bypassing the helper.
                    _repository.AddRange(outOfComposite.Select(l => Link.CreakeDownloadFake(newDestination, l.InPoint)));
                }

                // remove creation helper elements and links
                _repository.Remove(((CompositeInPoint) inPoint).CorrespondingElement.Id);
                outOfComposite.Foreach(l => _repository.Remove(l.Id));
                If.NotNull(inLink, () => _repository.Remove(inLink.Id));
            });
        }
    }
}
