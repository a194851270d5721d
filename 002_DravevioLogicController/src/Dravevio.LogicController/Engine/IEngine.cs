using System;
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Engine
{
    public interface IEngine : IDisposable
    {
        /// <summary>
        /// These are read-only ulong counters, and this interface offers no way to reset them.
        /// </summary>
        ulong OverlappedCalculations { get; }
        ulong SequenceCounter { get; }
        bool IsRunning { get; }
        IObjectRepository Repository { get; }

        /// <summary>
        /// Lists all Ins
        /// </summary>
        IEnumerable<InElement> Ins { get; }

        /// <summary>
        /// Starts the simulation engine
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the simulation engine
        /// </summary>
        /// <param name="immediately">Indicates if the engine shall stop immediately or let the final calculation pass through</param>
        void Stop(bool immediately = false);
    }
}
