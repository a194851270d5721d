/*
 * Contract of three calls that mark an element calculated, not calculated or reset.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    public interface ISimulationElementInformation
    {
        void NotCalculated();

        void Calculated();

        void Reset();
    }
}
