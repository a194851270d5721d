/*
 * Bus message reporting simulation state: whether simulation mode is active, the DateTime it
 * started and the current SimulationSpeed, all set once in the constructor and read-only
 * afterwards.
 */
using System;
using Dravevio.LogicController.Gui.Simulation;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class SimulationMessage : Message
    {
        public SimulationMessage(bool simulationModeActive, DateTime simulationStartTime, SimulationSpeed currentSimulationSpeed)
        {
            SimulationModeActive = simulationModeActive;
            SimulationStartTime = simulationStartTime;
            CurrentSimulationSpeed = currentSimulationSpeed;
        }

        public bool SimulationModeActive { get; private set; }
        public DateTime SimulationStartTime { get; private set; }
        public SimulationSpeed CurrentSimulationSpeed { get; private set; }
    }
}
