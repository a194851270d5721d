using System;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Switches Out on with the value of Trigger and off again after Time seconds
    /// </summary>
    public class StaircaseLightElement : RuntimeDataElementBase, IAffectsCalculation
    {
        public StaircaseLightElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id), new InPoint(Id), new InPoint(Id, Datatype.OneBit) };
            Outs = new IOutPoint[] { new OutPoint(Id) };
        }

        public IInPoint Trigger => Ins[0];

        /// <summary>
        /// The on time in seconds (180 if unlinked)
        /// </summary>
        public IInPoint Time => Ins[1];

        /// <summary>
        /// Whether a trigger while the time runs starts it again (true if unlinked)
        /// </summary>
        public IInPoint Retrigger => Ins[2];

        public IOutPoint Out => Outs[0];

        /// <summary>
        /// Milliseconds until the light goes off
        /// </summary>
        public int Remaining => ((TimerComputer)GetComputer()).Remaining;

        protected override IComputable CreateComputer()
        {
            return new StaircaseLightComputer(this);
        }

        public bool RequiresRecalculation(DateTime now)
        {
            return ((TimerComputer)GetComputer()).IsDue;
        }
    }
}
