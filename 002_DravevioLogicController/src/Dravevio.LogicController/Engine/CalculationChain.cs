/*
 * Computes one chain of elements by walking upstream from a start element through linked in
 * points, depth first, so each source element is computed before the element that reads it. The
 * caller supplies the set of already handled element ids as a predicate and a setter. Sharing them
 * across several instances lets one cycle compute each element once. Reset takes the same upstream
 * walk but resets the computers instead of computing them.
 */
using System.Collections.Generic;

namespace Dravevio.LogicController.Engine
{
    using System;
    using Circuitry;
    using Extensions;

    public class CalculationChain : IComputable
    {
        private readonly IObjectRepository _repository;
        private readonly IElement _startElement;
        private readonly Predicate<Id> _alreadyCalculated;
        private readonly Action<IElement> _setCalculated;

        public CalculationChain(IObjectRepository repository, IElement startElement, Predicate<Id> alreadyCalculated, Action<IElement> setCalculated)
        {
            _repository = repository;
            _startElement = startElement;
            _alreadyCalculated = alreadyCalculated;
            _setCalculated = setCalculated;
        }

        /// <summary>
        /// Startet die Berechnung für die gesamt Kette.
        /// </summary>
        public void Compute()
        {
            Next(_startElement);
        }


        /// <summary>
        /// Setzt den internen Status aller Elemente der Kette auf NichtHandled.
        /// </summary>
        public void Reset(bool withTriggerChanged)
        {
            NextReset(_startElement, withTriggerChanged);
        }

        private void NextReset(IElement element, bool withTriggerChanged)
        {
            // The element is marked before its inputs are visited, as in Next. This walk follows
            // only linked in points, not in-marker pairs.
            _setCalculated(element);

            element.Ins.Foreach(inPoint =>
                {
                    FollowInPointReset(inPoint, withTriggerChanged);
                });

            element.GetComputer().Reset(withTriggerChanged);
        }

        private void FollowInPointReset(IInPoint inPoint, bool withTriggerChanged)
        {
            if (!inPoint.IsLinked)
            {
                return;
            }

            var link = _repository.Lookup<ILink>(inPoint.LinkId);
            var outPoint = link.OutPoint;
            var element = _repository.Lookup<IElement>(outPoint.ElementId);

            if (!_alreadyCalculated(element.Id))
            {
                NextReset(element, withTriggerChanged);
            }

            inPoint.Value = link.OutPoint.Value;
        }

        private void Next(IElement element)
        {
            // Marking the element before descending makes a loop in the wiring end here. If the
            // walk reaches this element again, it is skipped and its current out value is copied
            // as is.
            _setCalculated(element);

            // FollowIns is not lazy. For an in-marker it computes the paired out marker first,
            // then returns the in points to follow.
            FollowIns(element).Foreach(FollowInPoint);

            element.GetComputer().Compute();
        }

        private IEnumerable<IInPoint> FollowIns(IElement element)
        {
            if (element is InMarkerElement)
            {
                var outMarker = element.Context.Repository.Get<OutMarkerElement>(m => m.Id == (element as InMarkerElement).OutMarkerId);

                if (!_alreadyCalculated(outMarker.Id))
                {
                    Next(outMarker);
                }
            }

            return element.Ins;
        }

        private void FollowInPoint(IInPoint inPoint)
        {
            if (inPoint.IsLinked)
            {
                var link = _repository.Lookup<ILink>(inPoint.LinkId);
                var outPoint = link.OutPoint;
                var element = _repository.Lookup<IElement>(outPoint.ElementId);

                if (!_alreadyCalculated(element.Id))
                {
                    Next(element);
                }

                // The value is copied after the source is computed. If the source was already
                // handled in this run, its current value is copied instead.
                inPoint.Value = link.OutPoint.Value;
            }
        }
    }
}
