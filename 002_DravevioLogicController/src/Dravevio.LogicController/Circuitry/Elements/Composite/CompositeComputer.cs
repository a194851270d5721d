using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Passes the values of the block's ins to its GuiIn elements, computes the content from each GuiOut element and passes their values to the block's outs
    /// </summary>
    public class CompositeComputer : IComputable
    {
        private readonly CompositeElement _element;

        public CompositeComputer(CompositeElement element)
        {
            _element = element;
        }

        public void Compute()
        {
            _element.FollowClock();
            _element.Ins.Cast<CompositeInPoint>().Foreach(point => point.CorrespondingElement.Out.Value = point.Value);

            var calculated = new Dictionary<Id, bool>();
            _element.CalculationStartPoints.Foreach(start => new CalculationChain(_element.Repository, start, calculated.ContainsKey, element => calculated.Add(element.Id, true)).Compute());

            _element.Outs.Cast<CompositeOutPoint>().Foreach(point => point.Value = point.CorrespondingElement.In.Value);
        }

        public void Reset(bool withTriggerChanged)
        {
            _element.Repository.GetAll<IElement>().Foreach(element => element.GetComputer().Reset(withTriggerChanged));
            _element.Outs.Foreach(point => point.Value = null);
        }
    }
}
