/*
 * Replaces out and in marker elements with direct links. Each out marker's incoming link is
 * removed, and its source out point is linked to every input driven by the in markers it lists.
 * Those in markers, their outgoing links and the out marker are then removed, and a final pass
 * removes any in markers still left, together with their links.
 */
namespace Dravevio.LogicController.Download
{
    using System.Linq;

    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;

    public class MarkerReplacer
    {
        private readonly IObjectRepository _repository;

        private readonly LinkLookup _linkLookup;

        public MarkerReplacer(IObjectRepository repository)
        {
            _repository = repository;
            _linkLookup = new LinkLookup(repository);
        }

        public void Replace()
        {
            // The sanity check snapshots the repository, but because it is disabled it runs no
            // check on dispose.
            using (new RepositorySanityCheck(_repository, typeof(InMarkerElement), typeof(OutMarkerElement)).Disabled())
            {
                var outMarkers = _repository.GetAll<OutMarkerElement>().ToList();
                // Links must be created before cleanup, because CreateMarkerLinks reads the in
                // markers' outgoing links that CleanupNoLongerNeededLinks removes. ToList
                // snapshots the markers before any removal.
                outMarkers.Foreach(m =>
                                {
                                    this.CreateMarkerLinks(m);
                                    this.CleanupNoLongerNeededLinks(m);
                                });

                var inMarkers = _repository.GetAll<InMarkerElement>().ToList();
                inMarkers.Foreach(m => this.CleanupInMarkerAndItsLinks(m.Id));
            }
        }

        private void CleanupNoLongerNeededLinks(OutMarkerElement outMarker)
        {
            outMarker.InMarkersIds.Foreach(this.CleanupInMarkerAndItsLinks);
            _repository.Remove(outMarker.Id);
        }

        private void CleanupInMarkerAndItsLinks(Id inId)
        {
            _repository.Lookup<InMarkerElement>(inId).Out.LinkIds.ForEach(id => _repository.Remove(id));
            _repository.Remove(inId);
        }

        private void CreateMarkerLinks(OutMarkerElement outMarker)
        {
            var link = _linkLookup.GetLink(outMarker.In);
            // If the out marker's input has no link, no new links are made, but its markers are
            // still removed afterwards.
            if (link != null)
            {
                var outPoint = link.OutPoint;
                _repository.Remove(outMarker.In.LinkId);
                outMarker.InMarkersIds.Foreach(
                    inId =>
                        {
                            var links = _linkLookup.GetLinks(_repository.Lookup<InMarkerElement>(inId).Out);
                            _repository.AddRange(links.Select(l => Link.CreakeDownloadFake(outPoint, l.InPoint)));
                        });
            }
        }
    }
}
