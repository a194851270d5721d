namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The inside end of an in point of a composite function block: passes the value that reaches the block into its content
    /// </summary>
    public class GuiInElement : ElementBase, IWithDatatype
    {
        public GuiInElement(string name, Id id = null, Datatype datatype = Datatype.Any)
            : base(name, id)
        {
            DataType = datatype;
            Outs = new IOutPoint[] { new OutPoint(Id, datatype) { CanEditVisibility = false } };
            Index = new Parameter<byte>(0);
            Parameters = new IParameter[] { Index };
        }

        public Datatype DataType { get; private set; }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        /// <summary>
        /// The position of the in point on the composite function block
        /// </summary>
        public IParameter<byte> Index { get; private set; }

        protected override IComputable CreateComputer()
        {
            return new VoidComputer();
        }
    }
}
