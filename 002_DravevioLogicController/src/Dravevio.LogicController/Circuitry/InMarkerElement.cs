/*
 * A source-only marker element with one output and no inputs, which refers by OutMarkerId to an
 * OutMarkerElement and republishes that marker's input. Bind must come before use: it creates the
 * InMarkerComputer from the context's repository and stores the context, so GetComputer returns
 * null and ConnectedMarkerDataType cannot resolve a linked marker until then.
 */
namespace Dravevio.LogicController.Circuitry
{
    public class InMarkerElement : IElement
    {
        private IComputable _computer;
        private IContext _context;

        public InMarkerElement(string name, Id id = null)
        {
            Id = id ?? Id.New();
            Name = name;
            Outs = new[] { new OutPoint(Id) };
            Ins = new IInPoint[0];
        }

        public Id Id { get; set; }

        public IComputable GetComputer()
        {
            return _computer;
        }

        public IOutPoint Out
        {
            get { return Outs[0]; }
        }

        public IContext Context
        {
            get { return _context; }
        }

        public IInPoint[] Ins { get; private set; }

        public IOutPoint[] Outs { get; private set; }

        public string Name { get; set; }

        public void Bind(IContext context)
        {
            _computer = new InMarkerComputer(this, context.Repository);
            _context = context;
        }

        public Datatype ConnectedMarkerDataType
        {
            get
            {
                // Reports Any while unlinked; otherwise the type comes from the linked
                // out-marker's input, so both sides of the link share one data type.
                return Id.IsUndefined(OutMarkerId)
                    ? Datatype.Any
                    : _context.Repository.Get<OutMarkerElement>(i => i.Id == OutMarkerId).In.DataType;
            }
        }

        public Id OutMarkerId { get; set; }

        public IParameter[] Parameters { get { return new IParameter[0]; } }
    }
}
