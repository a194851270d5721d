/*
 * Contract for an out point. It keeps the ids of all its links in a list, since one out may feed
 * several ins.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// The out of a visual element.
    /// </summary>
    public interface IVisualOutPoint : IVisualConnectionPoint
    {
        /// <summary>
        /// Gives the out-typed runtime point, besides Runtime from the base interface.
        /// </summary>
        IOutPoint RuntimeOut { get; }
        List<Id> LinkIds { get; }
        object Value { get; set; }
        bool CanEditVisibility { get; set; }
    }
}
