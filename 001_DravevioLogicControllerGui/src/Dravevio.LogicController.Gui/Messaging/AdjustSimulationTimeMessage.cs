/*
 * A message carrying a new simulation time, set at construction and read-only afterwards.
 */
using System;

namespace Dravevio.LogicController.Gui.Messaging
{
    public class AdjustSimulationTimeMessage : Message
    {
        public AdjustSimulationTimeMessage(DateTime newTime)
        {
            NewTime = newTime;
        }

        public DateTime NewTime { get; private set; }
    }
}
