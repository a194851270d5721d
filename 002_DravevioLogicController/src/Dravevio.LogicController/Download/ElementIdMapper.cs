/*
 * Gives each element a ushort index through the base mapper and, whenever an element is looked up
 * by either key, records the position of each of its points. GetIndex relies on that table. The
 * table is built the first time an element is seen, either through one of the Get overloads or
 * through GetIndex itself. Elements the repository cannot find keep their ushort mapping but get
 * no point table.
 */
namespace Dravevio.LogicController.Download
{
    using System.Collections.Generic;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Extensions;

    public class ElementIdMapper : UShortMapper<Id>
    {
        /// <summary>
        /// Keyed by element Id. Each inner map gives a point Id's position among that element's ins
        /// or outs. 200 is only the starting capacity.
        /// </summary>
        private readonly Dictionary<Id, Dictionary<Id, byte>> _pointMappings = new Dictionary<Id, Dictionary<Id, byte>>(200);
        private readonly IObjectRepository _repository;

        public static ElementIdMapper FromLayout(IObjectRepository repository)
        {
            return new ElementIdMapper(repository);
        }

        public static ElementIdMapper FromTable(IObjectRepository repository, IBinaryReader reader)
        {
            return new ElementIdMapper(repository, reader);
        }

        private ElementIdMapper(IObjectRepository repository, IBinaryReader reader)
            : base(reader)
        {
            _repository = repository;
        }

        private ElementIdMapper(IObjectRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Side effect: the element's point positions are recorded before its ushort index is
        /// returned. LinkTableEntry and PointTableEntry can then ask for positions without a
        /// separate setup call.
        /// </summary>
        public override ushort Get(Id forThis)
        {
            IElement element;
            if (_repository.TryLookup(forThis, out element))
            {
                AddInfos(element);
            }

            return base.Get(forThis);
        }

        public override Id Get(ushort forThis)
        {
            var id = base.Get(forThis);
            IElement element;
            if (_repository.TryLookup(id, out element))
            {
                AddInfos(element);
            }

            return id;
        }

        /// <summary>
        /// Only the first call for an element builds its table, so positions stay fixed at the
        /// order Ins and Outs had then.
        /// </summary>
        private void AddInfos(IElement forThis)
        {
            if (!_pointMappings.ContainsKey(forThis.Id))
            {
                var mapping = new Dictionary<Id, byte>();
                _pointMappings.Add(forThis.Id, mapping);

                // Ins and outs each count from zero into one shared map. Two ins and one out give
                // positions 0 and 1 for the ins and 0 for the out. A point Id appearing twice
                // makes Add throw.
                AddPointInfos(mapping, forThis.Ins);
                AddPointInfos(mapping, forThis.Outs);
            }
        }

        public byte GetIndex(IConnectionPoint point)
        {
            var element = _repository.Lookup<IElement>(point.ElementId);
            AddInfos(element);

            // The dictionary indexer throws KeyNotFoundException if the point is not among that
            // element's ins or outs.
            return _pointMappings[element.Id][point.Id];
        }

        private void AddPointInfos(Dictionary<Id, byte> mapping, IEnumerable<IConnectionPoint> points)
        {
            byte index = 0;
            points.Foreach(point => mapping.Add(point.Id, index++));
        }

        public override void Dump(ILogger logger)
        {
            logger.Info("Element ID mappings:");
            using (logger.Indent())
                base.Dump(logger);
        }
    }
}
