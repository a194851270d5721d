using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// What every logic element has: id, name, points, parameters and the computer it gets when bound to a context
    /// </summary>
    public abstract class ElementBase : IElement
    {
        private IContext _context;
        private IComputable _computer;

        protected ElementBase(string name, Id id)
        {
            Id = id ?? Id.New();
            Name = name;
            Ins = new IInPoint[0];
            Outs = new IOutPoint[0];
            Parameters = new IParameter[0];
        }

        public Id Id { get; set; }

        public string Name { get; set; }

        public IInPoint[] Ins { get; protected set; }

        public IOutPoint[] Outs { get; protected set; }

        public IParameter[] Parameters { get; protected set; }

        public IContext Context
        {
            get { return _context; }
        }

        public void Bind(IContext context)
        {
            _context = context;
            _computer = CreateComputer();
        }

        protected abstract IComputable CreateComputer();

        public IComputable GetComputer()
        {
            return _computer;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", GetType().Name, Name);
        }

        /// <summary>
        /// Ins of which the first <paramref name="visibleCount"/> are visible; the editor's in count shows more of them
        /// </summary>
        protected IInPoint[] CreateIns(int count, int visibleCount, Datatype dataType = Datatype.Any)
        {
            return Enumerable.Range(0, count).Select(index => (IInPoint)new InPoint(Id, dataType) { IsVisible = index < visibleCount }).ToArray();
        }
    }
}
