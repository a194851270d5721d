/*
 * Declares the points of a counter element and leaves the counting to CounterComputer, whose
 * runtime data the base class forwards.
 */
namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Counts the triggers; on reaching Threshold it signals Overflow and starts again at 0
    /// </summary>
    public class CounterElement : RuntimeDataElementBase
    {
        public CounterElement(string name, Id id = null)
            : base(name, id)
        {
            // Trigger, Reset and Threshold are read by index, so this order fixes their meaning;
            // Threshold and Value take any datatype.
            Ins = new IInPoint[] { new InPoint(Id, Datatype.OneBit), new InPoint(Id, Datatype.OneBit), new InPoint(Id) };
            Outs = new IOutPoint[] { new OutPoint(Id, Datatype.OneBit), new OutPoint(Id) };
        }

        public IInPoint Trigger => Ins[0];

        public IInPoint Reset => Ins[1];

        public IInPoint Threshold => Ins[2];

        public IOutPoint Overflow => Outs[0];

        public IOutPoint Value => Outs[1];

        protected override IComputable CreateComputer()
        {
            return new CounterComputer(this);
        }
    }
}
