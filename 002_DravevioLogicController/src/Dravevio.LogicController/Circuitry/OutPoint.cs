/*
 * An output connection point that holds the ids of its outgoing links. It counts as linked while
 * the list holds at least one id, and Reset empties the list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Circuitry
{
    public class OutPoint : ConnectionPoint, IOutPoint
    {
        public OutPoint(Id elementId, Datatype dataType = Datatype.Any)
            : base(elementId, dataType)
        {
            LinkIds = new List<Id>();
        }

        public List<Id> LinkIds { get; private set; }

        public override bool IsLinked
        {
            get { return LinkIds.Any(); }
        }

        /// <summary>
        /// Removes the connections to all in points
        /// </summary>
        public override void Reset()
        {
            LinkIds.Clear();
        }
    }
}
