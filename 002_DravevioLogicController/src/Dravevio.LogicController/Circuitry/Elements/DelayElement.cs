using System;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Passes the value of In on to Out when it has not changed for Delay seconds
    /// </summary>
    public class DelayElement : RuntimeDataElementBase, IAffectsCalculation
    {
        public DelayElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id), new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id) };
        }

        public IInPoint In => Ins[0];

        /// <summary>
        /// The delay in seconds (30 if unlinked)
        /// </summary>
        public IInPoint Delay => Ins[1];

        public IOutPoint Out => Outs[0];

        /// <summary>
        /// Milliseconds until the value is passed on
        /// </summary>
        public int Remaining => ((TimerComputer)GetComputer()).Remaining;

        protected override IComputable CreateComputer()
        {
            return new DelayComputer(this);
        }

        public bool RequiresRecalculation(DateTime now)
        {
            return ((TimerComputer)GetComputer()).IsDue;
        }
    }
}
