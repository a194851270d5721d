/*
 * Controls engine cycle timing through a waiting call, a delay in milliseconds, overlap and stop
 * indicators, and registered callbacks for the cancellation token and the next cycle.
 */
using System;
using System.Threading;

namespace Dravevio.LogicController.Engine
{
    public interface IEngineController
    {
        void WaitForNextExecution();
        int OverlappedMilliseconds { get; }
        bool Overlapped { get; }
        bool Stop { get; }
        void RegisterGetTokenCallback(Func<CancellationToken> getCancellationToken);
        void RegisterNextCycleCallback(Action nextCycleCallback);
        void SetDelay(int milliseconds);
    }
}
