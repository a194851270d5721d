/*
 * The four speeds a simulation can run at, from real time to single steps.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    public enum SimulationSpeed
    {
        Realtime,
        Fast,
        Slow,
        SingleStep
    }
}
