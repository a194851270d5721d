namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Out is on while the time is between Start and End (on the days between their week days, if given), or the whole day with WholeTime, as long as Active
    /// </summary>
    public class SimpleCalendarElement : ElementBase, IAffectsCalculation
    {
        public SimpleCalendarElement(string name, Id id = null)
            : base(name, id)
        {
            Ins = new IInPoint[] { new InPoint(Id, Datatype.Time), new InPoint(Id, Datatype.Time), new InPoint(Id, Datatype.OneBit), new InPoint(Id, Datatype.OneBit) };
            Outs = new IOutPoint[] { new OutPoint(Id, Datatype.OneBit) };
        }

        public IInPoint Start => Ins[0];

        public IInPoint End => Ins[1];

        /// <summary>
        /// Whether the calendar switches at all (true if unlinked)
        /// </summary>
        public IInPoint Active => Ins[2];

        public IInPoint WholeTime => Ins[3];

        public IOutPoint Out => Outs[0];

        protected override IComputable CreateComputer()
        {
            return new SimpleCalendarComputer(this);
        }

        public bool RequiresRecalculation(System.DateTime now)
        {
            return ((SimpleCalendarComputer)GetComputer()).WouldChange(now);
        }
    }
}
