using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController
{
    /// <summary>
    /// An out port of an element
    /// </summary>
    public interface IOutPoint : IConnectionPoint, IId
    {
        /// <summary>
        /// A list of ids of the in ports that are linked to this out port
        /// </summary>
        List<Id> LinkIds { get; }
    }
}
