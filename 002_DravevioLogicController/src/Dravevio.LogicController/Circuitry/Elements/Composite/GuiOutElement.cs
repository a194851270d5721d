namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The inside end of an out point of a composite function block: takes the value that the content gives the block
    /// </summary>
    public class GuiOutElement : ElementBase, IWithDatatype
    {
        public GuiOutElement(string name, Id id = null, Datatype datatype = Datatype.Any)
            : base(name, id)
        {
            DataType = datatype;
            Ins = new IInPoint[] { new InPoint(Id, datatype) { CanEditVisibility = false } };
            Index = new Parameter<byte>(0);
            Parameters = new IParameter[] { Index };
        }

        public Datatype DataType { get; private set; }

        public IInPoint In
        {
            get { return Ins[0]; }
        }

        /// <summary>
        /// The position of the out point on the composite function block
        /// </summary>
        public IParameter<byte> Index { get; private set; }

        protected override IComputable CreateComputer()
        {
            return new VoidComputer();
        }
    }
}
