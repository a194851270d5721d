/*
 * Walks link chains through FollowChain and calls ValidateDatatype on the runtime element that
 * owns each point reached. ValidateChain(element) clears the visited state and then follows from
 * each output and each input of that element. The parameterless overload repeats this for every
 * InElement and every OutElement in the repository. The four overrides make crossing any element
 * reach all of its inputs and outputs.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Gui
{
    public class FollowLinkChainSubtypeValidator : FollowChain
    {
        public FollowLinkChainSubtypeValidator(Layout layout) : base(layout) { }
        public FollowLinkChainSubtypeValidator(IDatatypeQueryProvider datatypeProvider) : base(datatypeProvider) {}
         public void ValidateChain(IVisualRuntimeElement current)
        {
            // Visited state is cleared once per start element, so in the parameterless overload an
            // element reachable from several start points is validated again for each of them.
            ResetVisited();
            current.Outs.Foreach(@out => FollowFrom(@out, ValidateElement));
            current.Ins.Foreach(@in => FollowFrom(@in, ValidateElement));
        }

        private bool ValidateElement(IVisualConnectionPoint point)
        {
            // The owning element is looked up from the runtime point's ElementId, and the
            // validation result is not read here.
            Repository.Lookup<RuntimeElement>(point.Runtime.ElementId).ValidateDatatype();
            return true;
        }

        public void ValidateChain()
        {
            Repository.GetAll<InElement>().Foreach(ValidateChain);
            Repository.GetAll<OutElement>().Foreach(ValidateChain);
        }

        protected override IEnumerable<IVisualOutPoint> GetOtherSideOutsFor(IVisualOutPoint point)
        {
            // Unlike UpdateDatapointTypesInChain, the returned siblings include the point itself.
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).Outs;
        }

        protected override IEnumerable<IVisualInPoint> GetOtherSideInsFor(IVisualOutPoint point)
        {
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).Ins;
        }

        protected override IEnumerable<IVisualOutPoint> GetOtherSideOutsFor(IVisualInPoint point)
        {
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).Outs;
        }

        protected override IEnumerable<IVisualInPoint> GetOtherSideInsFor(IVisualInPoint point)
        {
            return Repository.Lookup<IVisualRuntimeElement>(point.ElementId).Ins;
        }
    }
}
