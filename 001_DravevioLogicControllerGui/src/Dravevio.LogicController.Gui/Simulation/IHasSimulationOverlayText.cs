namespace Dravevio.LogicController.Gui.Simulation
{
    /// <summary>
    /// An element that shows a text over itself while the simulation runs (e.g. the remaining time).
    /// </summary>
    public interface IHasSimulationOverlayText
    {
        SimulationOverlayText SimulationOverlayText { get; }
    }
}
