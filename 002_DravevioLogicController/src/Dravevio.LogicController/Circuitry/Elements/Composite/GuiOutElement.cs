namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The inside end of an out point of a composite function block: takes the value that the content gives the block
    /// </summary>
    public class GuiOutElement : IElement, IWithDatatype
    {
        private readonly IComputable _computer = new VoidComputer();
        private IContext _context;

        public GuiOutElement(string name, Id id = null, Datatype datatype = Datatype.Any)
        {
            Id = id ?? Id.New();
            Name = name;
            DataType = datatype;
            Ins = new IInPoint[] { new InPoint(Id, datatype) { CanEditVisibility = false } };
            Outs = new IOutPoint[0];
            Index = new Parameter<byte>(0);
        }

        public Id Id { get; set; }

        public string Name { get; set; }

        public Datatype DataType { get; private set; }

        public IInPoint[] Ins { get; private set; }

        public IOutPoint[] Outs { get; private set; }

        public IInPoint In
        {
            get { return Ins[0]; }
        }

        /// <summary>
        /// The position of the out point on the composite function block
        /// </summary>
        public IParameter<byte> Index { get; private set; }

        public IParameter[] Parameters
        {
            get { return new IParameter[] { Index }; }
        }

        public IContext Context
        {
            get { return _context; }
        }

        public void Bind(IContext context)
        {
            _context = context;
        }

        public IComputable GetComputer()
        {
            return _computer;
        }
    }
}
