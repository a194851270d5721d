/*
 * Contract for running a simulation: registering engine callbacks, starting at a chosen time,
 * stopping with an optional reset, stepping, setting the current time and exposing the clock.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;

    public interface ISimulationController : IDisposable
    {
        void RegisterCallback(IEngineCallback callback);

        void UnregisterCallback(IEngineCallback callback);

        void Start(DateTime startTime);

        void Stop(bool withReset = false);

        void TriggerNext();

        void SetCurrentTime(DateTime newNow);

        IDateTimeProvider Clock { get; }
    }
}
