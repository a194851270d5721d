using System.Collections.Generic;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// An element whose parameters are saved with the layout.
    /// </summary>
    public interface IPersistableVisualParameters
    {
        /// <summary>
        /// Only the parameters listed here are saved with the layout.
        /// </summary>
        IEnumerable<IVisualParameter> PersistableParameters { get; }
    }
}
