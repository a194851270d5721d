/*
 * A sink-only marker element with one input and no outputs, whose input value is read directly by
 * the InMarkerElements linked to it. It computes nothing itself, so its computer is a VoidComputer
 * from construction, and Bind only stores the context. InMarkersIds lists the linked in-markers,
 * starting empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    public class OutMarkerElement : IElement
    {
        private IContext _context;
        private IComputable _computer = new VoidComputer();

        public OutMarkerElement(string name, Id id = null)
        {
            Name = name;
            Id = id ?? Id.New();
            Ins = new IInPoint[] {new InPoint(Id) {CanEditVisibility = false}};
            Outs = new IOutPoint[0];
            InMarkersIds = new List<Id>();
        }

        public Id Id { get; set; }

        public IComputable GetComputer()
        {
            return _computer;
        }

        public IInPoint In
        {
            get { return Ins[0]; }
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
            _context = context;
        }

        public Datatype ConnectedMarkerDataType
        {
            get
            {
                // The type comes from the first linked in-marker's output, or Any when none is
                // linked; the context is needed, so Bind must have run.
                return InMarkersIds.Any()
                    ? _context.Repository.Get<InMarkerElement>(i => i.Id == InMarkersIds.First()).Out.DataType
                    : Datatype.Any;
            }
        }

        public IList<Id> InMarkersIds { get; private set; }

        public IParameter[] Parameters { get { return new IParameter[0]; } }
    }
}
