/*
 * Reports repository inconsistencies through Trace on dispose, but only if Enabled() was called;
 * instances start disabled, and Disabled() turns reporting off. The constructor snapshots every
 * object, so elements removed later can still be named. The check lists remaining elements whose
 * exact type is in the shouldNotExist list, and links whose in or out element is no longer in the
 * repository. Nothing is thrown or repaired.
 */
namespace Dravevio.LogicController.Download
{
    using System;
    using System.Diagnostics;
    using System.Linq;

    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;

    public class RepositorySanityCheck : IDisposable
    {
        private readonly IObjectRepository _repository;

        private readonly Type[] _shouldNotExist;

        private readonly IObjectRepository _before = new ObjectRepository();

        private bool _enabled;

        public RepositorySanityCheck(IObjectRepository repository, params Type[] shouldNotExist)
        {
            _before.AddRange(repository.GetAll());
            _repository = repository;
            _shouldNotExist = shouldNotExist;
        }

        public RepositorySanityCheck Enabled()
        {
            _enabled = true;
            return this;
        }

        public RepositorySanityCheck Disabled()
        {
            _enabled = false;
            return this;
        }

        private void Check()
        {
            // Types are compared exactly, so subclasses of a listed type are not reported.
            _shouldNotExist.Foreach(
                t => _repository.GetAll<IElement>(e => e.GetType() == t).Foreach(
                    e => Trace.WriteLine(string.Format("Element ({0}) with ID={1} found", t.Name, e.Name))));
            // A link counts as inconsistent when either endpoint's element id has no match in the
            // current repository.
            var inconsistentLinks = _repository.GetAll<ILink>()
                .Where(l =>
                    _repository.Get<IElement>(e => e.Id == l.InPoint.ElementId) == null ||
                    _repository.Get<IElement>(e => e.Id == l.OutPoint.ElementId) == null);
            inconsistentLinks.Foreach(
                l =>
                {
                    var inElement = this.GetElement(l.InPoint.ElementId, _repository);
                    var outElement = this.GetElement(l.OutPoint.ElementId, _repository);
                    Trace.WriteLine(
                        string.Format(
                            "Link ({0}) is linked between InPoint {1}[{2}] and OutPoint {3}[{4}], but Element is no longer existing",
                            l.Id,
                            inElement != null ? inElement.Name : "n/a",
                            inElement != null ? Array.IndexOf(inElement.Ins, l.InPoint).ToString() : "n/a",
                            outElement != null ? outElement.Name : "n/a",
                            outElement != null ? Array.IndexOf(outElement.Ins, l.OutPoint).ToString() : "n/a"));
                });
        }

        /// <summary>
        /// Looks in the construction-time snapshot first, so a removed element can still be named,
        /// then falls back to the current repository, and returns null if neither holds the id.
        /// </summary>
        private IElement GetElement(Id id, IObjectRepository repository)
        {
            IElement element;
            if (
                !_before.TryLookup(id, out element) &&
                !repository.TryLookup(id, out element))
            {
                return null;
            }

            return element;
        }

        public void Dispose()
        {
            if (_enabled)
            {
                this.Check();
            }
        }
    }
}
