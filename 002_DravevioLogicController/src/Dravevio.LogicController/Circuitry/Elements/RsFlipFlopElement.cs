namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Keeps a state that Set switches on and Reset switches off; Reset wins when both are set
    /// </summary>
    public class RsFlipFlopElement : RuntimeDataElementBase
    {
        public RsFlipFlopElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id, Datatype.OneBit), new InPoint(Id, Datatype.OneBit) };
            Outs = new IOutPoint[] { new OutPoint(Id, Datatype.OneBit), new OutPoint(Id, Datatype.OneBit) };
        }

        public IInPoint Set => Ins[0];

        public IInPoint Reset => Ins[1];

        public IOutPoint Out => Outs[0];

        public IOutPoint Inverted => Outs[1];

        protected override IComputable CreateComputer()
        {
            return new RsFlipFlopComputer(this);
        }
    }
}
