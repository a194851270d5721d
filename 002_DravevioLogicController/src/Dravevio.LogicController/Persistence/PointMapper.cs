/*
 * Maps each input and output point id back to its owning element id and its position within that
 * element's Ins or Outs. Indices for Ins and Outs each start at 0. Add throws on a duplicate point
 * id, and Get throws KeyNotFoundException for a point id that was never added.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Persistence {
    internal class PointMapper {

        internal class Info {
            public Id ElementId;
            public int Index;
        }

        private readonly Dictionary<Id, Info> _mappings = new Dictionary<Id, Info>(1000);

        public void Add(IElement element) {
            element.Ins.For((i, point) => _mappings.Add(point.Id, new Info { ElementId = element.Id, Index = i }));
            element.Outs.For((i, point) => _mappings.Add(point.Id, new Info { ElementId = element.Id, Index = i }));
        }

        public Info Get(Id pointId) {
            return _mappings[pointId];
        }
    }
}
