/*
 * Gives fresh ids to everything already in an initial repository and passes every other id through
 * unchanged. The constructor collects the ids of all objects in the source, plus the ids of each
 * element's input and output points. GetFor creates a new id the first time it sees a collected
 * id, then returns that same new id on every later call.
 */
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;


namespace Dravevio.LogicController.Persistence {
    public class IdMapping {
    
        private readonly Dictionary<Id, bool> _mustBeNewlyCreated;

        private readonly Dictionary<Id, Id> _mappings = new Dictionary<Id, Id>();

        public IdMapping(IObjectRepository initialSource = null) {
            if (initialSource != null) {
                _mustBeNewlyCreated = initialSource.GetAll().ToDictionary(item => item.Id, a => true);
                initialSource.GetAll<IElement>().Foreach(element => {
                    // The Add calls throw ArgumentException if a point id equals an object id or
                    // another point id that was already collected.
                    element.Ins.Foreach(@in => _mustBeNewlyCreated.Add(@in.Id, true));
                    element.Outs.Foreach(@out => _mustBeNewlyCreated.Add(@out.Id, true));
                });
            }
        }

        public Id GetFor(Id id) {
            if (_mustBeNewlyCreated != null && _mustBeNewlyCreated.ContainsKey(id)) {
                Id mapping;
                if (!_mappings.TryGetValue(id, out mapping)) {
                    mapping = Id.New();
                    _mappings.Add(id, mapping);
                }
                return mapping;
            }
            return id;
        }
    }
}
