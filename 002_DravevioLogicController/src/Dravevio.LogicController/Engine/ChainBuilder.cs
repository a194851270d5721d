/*
 * Splits the layout into independent calculation chains. Build starts one collector at each
 * external out element and walks upstream through links, recording visited elements, external in
 * elements and elements that affect calculation. An in-marker is continued at its paired out
 * marker. When the walk reaches an element that another collector has already visited, the current
 * collector is merged into that one and replaced by it, so chains sharing an element end up as
 * one. Each remaining collector becomes a Chain named after one of its external elements.
 */
namespace Dravevio.LogicController.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Circuitry;
    using Extensions;

    public class ChainBuilder
    {
        private readonly Layout _layout;

        public class Chain
        {
            /// <summary>
            /// These are the elements whose RequiresRecalculation the engine checks to start a
            /// calculation without new input values.
            /// </summary>
            public IEnumerable<IAffectsCalculation> Affected { get; set; }

            public string Name { get; private set; }

            public Chain(IEnumerable<IExternalInElement> ins, IEnumerable<IExternalOutElement> outs, IEnumerable<IAffectsCalculation> affected)
            {
                Affected = affected;
                Ins = new List<IExternalInElement>(ins);
                Outs = new List<IExternalOutElement>(outs);
                Name = MakeName();
            }

            /// <summary>
            /// True when any external in element is waiting for an external trigger. The engine
            /// then skips the chain.
            /// </summary>
            public bool IsBlocked
            {
                get
                {
                    return Ins.Any(e => e.IsBlockedUntilExternalTriggerReceived);
                }
            }

            /// <summary>
            /// In elements are preferred over out elements. OrderBy on the nullable number puts
            /// elements without a ComObject first. Example: ins numbered 12 and 5 pick 5, and if
            /// that element has no name the result is "5". Outs is not empty for chains from Build,
            /// since each collector starts with an out element.
            /// </summary>
            private string MakeName()
            {
                IExternalElement element;

                if (Ins.Any())
                {
                    element = Ins.OrderBy(inElement => inElement.ComObject?.Number).First();
                }
                else
                {
                    element = Outs.OrderBy(outElement => outElement.ComObject?.Number).First();
                }

                if (!string.IsNullOrEmpty(element.Name))
                {
                    return element.Name;
                }

                return element.ComObject?.Number.ToString(CultureInfo.InvariantCulture);
            }

            public List<IExternalInElement> Ins { get; private set; }

            public List<IExternalOutElement> Outs { get; private set; }
        }

        public  ChainBuilder(Layout layout)
        {
            _layout = layout;
        }

        private class ChainCollector
        {
            /// <summary>
            /// Holds the ids of elements reached through links. The start out element is added as
            /// an out but is not recorded here.
            /// </summary>
            private readonly Dictionary<Id, bool> _visited = new Dictionary<Id, bool>();
            private readonly List<IExternalInElement> _ins = new List<IExternalInElement>();
            private readonly List<IExternalOutElement> _outs = new List<IExternalOutElement>();
            private readonly List<IAffectsCalculation> _affectedCalculations = new List<IAffectsCalculation>();
            private readonly string _name;
            /// <summary>
            /// Set on a collector after it has been merged into another one. AddIn and AddOut throw
            /// from then on.
            /// </summary>
            private bool _discarded;

            public IEnumerable<IExternalInElement> Ins { get { return _ins; } }
            public IEnumerable<IExternalOutElement> Outs { get { return _outs; } }
            public IEnumerable<IAffectsCalculation> AffectedCalculations { get { return _affectedCalculations; } }

            public ChainCollector(string name)
            {
                _name = name;
            }

            public override string ToString()
            {
                return _name;
            }

            public bool Discarded { get { return _discarded; } }

            public void Visited(IElement thisElement)
            {
                _visited.Add(thisElement.Id, true);
            }

            public bool HasVisited(IElement thisElement)
            {
                return _visited.ContainsKey(thisElement.Id);
            }

            public void AddIn(IExternalInElement element)
            {
                if (_discarded)
                {
                    throw new Exception("Discarded");
                }

                _ins.Add(element);
            }

            public void AddOut(IExternalOutElement element)
            {
                if (_discarded)
                {
                    throw new Exception("Discarded");
                }

                _outs.Add(element);
            }

            /// <summary>
            /// Ins and outs are deduplicated with Except, while affected calculations are appended
            /// as they are. Visited ids are added only where missing, so Add cannot throw on a
            /// duplicate key.
            /// </summary>
            public void MergeWith(ChainCollector other)
            {
                _ins.AddRange(other.Ins.Except(_ins));
                _outs.AddRange(other.Outs.Except(_outs));
                _affectedCalculations.AddRange(other.AffectedCalculations);
                other._visited.Where(pair => !_visited.ContainsKey(pair.Key)).ToList().ForEach(pair => _visited.Add(pair.Key, pair.Value));
                other._discarded = true;
            }

            public void RegisterIf(IElement element)
            {
                if (element is IAffectsCalculation)
                {
                    _affectedCalculations.Add((IAffectsCalculation)element);
                }
            }
        }

        public List<Chain> Build()
        {
            var chains = new List<ChainCollector>();

            // The collector name is the number of collectors at the time it is created, and only
            // ToString uses it.
            _layout.Repository.GetAll<IExternalOutElement>().Foreach(element => FollowChain(new ChainCollector(chains.Count.ToString(CultureInfo.InvariantCulture)), chains, element));

            return chains.Select(collector => new Chain(collector.Ins, collector.Outs, collector.AffectedCalculations)).ToList();
        }

        private void FollowChain(ChainCollector chain, List<ChainCollector> chains, IExternalOutElement element)
        {
            chain.AddOut(element);

            chain.RegisterIf(element);

            // chain is passed by ref because a merge replaces it with the collector it was merged
            // into.
            FollowToInElements(ref chain, chains, element.Ins);

            // After a merge, chain is the existing collector, which is already in the list, so
            // this check keeps it from being added twice.
            if (!chains.Contains(chain))
            {
                chains.Add(chain);
            }
        }

        private void FollowToInElements(ref ChainCollector chainCollector, List<ChainCollector> chains, IEnumerable<IInPoint> ins)
        {
            foreach (var inPoint in ins)
            {
                if (inPoint.IsLinked)
                {
                    var link = _layout.Repository.Lookup<ILink>(inPoint.LinkId);
                    var element = _layout.Repository.Lookup<IElement>(link.OutPoint.ElementId);

                    // Finds a collector that has already visited the source element. This may be
                    // the current collector itself.
                    var existingCollector = chains.FirstOrDefault(collector => collector.HasVisited(element));

                    if (existingCollector != null && existingCollector != chainCollector)
                    {
                        // The current collector's content moves into the existing one, and the
                        // current one is marked discarded and dropped from the list. The ref
                        // parameter is then switched, so the rest of this walk, including the
                        // callers up the stack, continues into the merged collector.
                        existingCollector.MergeWith(chainCollector);

                        if (chains.Contains(chainCollector))
                        {
                            chains.Remove(chainCollector);
                        }

                        chainCollector = existingCollector;
                    }
                    else
                    {
                        // The visited check stops the walk on loops in the wiring.
                        if (!chainCollector.HasVisited(element))
                        {
                            chainCollector.Visited(element);

                            if (element is IExternalInElement)
                            {
                                chainCollector.AddIn((IExternalInElement)element);
                            }

                            chainCollector.RegisterIf(element);

                            FollowToInElements(ref chainCollector, chains, GetIns(element));
                        }
                    }
                }
            }
        }

        private static IEnumerable<IInPoint> GetIns(IElement element)
        {
            // An in-marker without a defined partner is treated like an ordinary element, and its
            // own in points are followed.
            if (element is InMarkerElement && Id.IsDefined((element as InMarkerElement).OutMarkerId))
            {
                var outMarker = element.Context.Repository.Get<OutMarkerElement>(m => m.Id == (element as InMarkerElement).OutMarkerId);
                return outMarker.Ins;
            }

            return element.Ins;
        }
    }
}
