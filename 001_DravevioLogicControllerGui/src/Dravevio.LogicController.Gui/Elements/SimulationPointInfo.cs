using System.Windows;

namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// Where a connection point is drawn on the simulation canvas.
    /// </summary>
    public class SimulationPointInfo
    {
        /// <summary>
        /// Pairs a drawn rectangle with the connection point it stands for.
        /// </summary>
        public Rect Bounds { get; set; }
        public IVisualConnectionPoint Point { get; set; }
    }
}
