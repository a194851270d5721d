namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// The inside end of an in point of a composite function block: passes the value that reaches the block into its content
    /// </summary>
    public class GuiInElement : IElement, IWithDatatype
    {
        private readonly IComputable _computer = new VoidComputer();
        private IContext _context;

        public GuiInElement(string name, Id id = null, Datatype datatype = Datatype.Any)
        {
            Id = id ?? Id.New();
            Name = name;
            DataType = datatype;
            Ins = new IInPoint[0];
            Outs = new IOutPoint[] { new OutPoint(Id, datatype) { CanEditVisibility = false } };
            Index = new Parameter<byte>(0);
        }

        public Id Id { get; set; }

        public string Name { get; set; }

        public Datatype DataType { get; private set; }

        public IInPoint[] Ins { get; private set; }

        public IOutPoint[] Outs { get; private set; }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        /// <summary>
        /// The position of the in point on the composite function block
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
