/*
 * Marks the visual elements of a repository as calculated or not calculated after an engine step,
 * given the ids of computed elements. The element set is captured as an id-keyed dictionary at
 * construction, minus any excluded elements, so elements added to the repository later are not
 * covered. CalculatedElements runs the optional callback, then sets the state on each element and
 * its points and refreshes overlay text. Reset clears the runtime and simulation state of points
 * instead.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Simulation
{
    public class ElementUpdater : IEngineCallback
    {
        private readonly System.Action _calculated;
        private readonly Dictionary<Id, IVisualRuntimeElement> _repository;

        public ElementUpdater(IObjectRepository repository, System.Action calculated, IEnumerable<IVisualRuntimeElement> excludeFromUpdate = null)
        {
            _calculated = calculated ?? delegate { };
            // ToDictionary throws if two visual elements share an id.
            _repository =
                repository.GetAll<IVisualRuntimeElement>()
                    .Except(excludeFromUpdate ?? Enumerable.Empty<IVisualRuntimeElement>())
                    .ToDictionary(element => element.Id);
        }

        public void CalculatedElements(IEnumerable<Id> elements)
        {
            if (_calculated != null)
            {
                _calculated();
            }
            // The ids must be distinct, otherwise ToDictionary throws; RealTimeVisualizer passes
            // dictionary keys, which are.
            var calculated = elements.ToDictionary(id => id, _ => true);
            _repository.Values.Foreach(element => UpdateElement(element, calculated));
        }

        /// <summary>
        /// An element counts as calculated if its own id is listed or if its runtime is a composite
        /// holding a listed element. For example, composite C contains A and the list is {A}, so C
        /// is marked calculated.
        /// </summary>
        private void UpdateElement(IVisualRuntimeElement element, Dictionary<Id, bool> calculated)
        {
            if (calculated.ContainsKey(element.Id)
                || IsContainedCompositeCalculated(element.Runtime as IComposite, calculated))
            {
                SetCalculated(element);
            }
            else
            {
                SetNotCalculated(element);
            }
            var hasSimulationOverlayText = element as IHasSimulationOverlayText;
            if (hasSimulationOverlayText != null)
            {
                hasSimulationOverlayText.SimulationOverlayText.Update();
            }
        }

        private bool IsContainedCompositeCalculated(IComposite composite, Dictionary<Id, bool> calculated)
        {
            return composite != null
                   && composite.Repository.GetAll<IVisualRuntimeElement>().Any(element => calculated.ContainsKey(element.Id));
        }

        public void Reset() 
        {
            _repository.Values.Foreach(Reset);
        }
        
        /// <summary>
        /// Only visible inputs are reset, but all outputs, and in both cases only points that have
        /// simulation information.
        /// </summary>
        private void Reset(IVisualRuntimeElement element)
        {
            element.SimulationInformation.Reset();
            element.VisibleIns.Where(point => point.SimulationInformation != null)
                .Foreach(ResetPoint);
            element.Outs.Where(point => point.SimulationInformation != null)
                .Foreach(ResetPoint);
        }
    
        private void ResetPoint(IVisualConnectionPoint point)
        {
            point.Runtime.Reset();
            point.SimulationInformation.Reset();
        }
        
        /// <summary>
        /// Uses the same point selection as Reset, so hidden inputs keep their previous state.
        /// </summary>
        private void SetNotCalculated(IVisualRuntimeElement element)
        {
            element.SimulationInformation.NotCalculated();
            element.VisibleIns.Where(point => point.SimulationInformation != null)
                .Foreach(point => point.SimulationInformation.NotCalculated());
            element.Outs.Where(point => point.SimulationInformation != null)
                .Foreach(point => point.SimulationInformation.NotCalculated());
        }


        private void SetCalculated(IVisualRuntimeElement element)
        {
            element.SimulationInformation.Calculated();
            element.VisibleIns.Where(point => point.SimulationInformation != null)
                .Foreach(point => point.SimulationInformation.Calculated());
            element.Outs.Where(point => point.SimulationInformation != null)
                .Foreach(point => point.SimulationInformation.Calculated());
        }
    }
}
