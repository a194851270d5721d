/*
 * Paces engine cycles: each call waits out the rest of the delay since the last call, then runs
 * the next-cycle callback. The stopwatch is shared between calls, and the cancellation token comes
 * from a registered callback.
 */
namespace Dravevio.LogicController.Engine
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// Starts an engine cycle every delay; a cycle that takes longer than the delay is counted as overlapped
    /// </summary>
    public class SynchronousDelayedEngineController : IEngineController
    {
        private readonly Stopwatch _sinceLastCycle = new Stopwatch();
        private int _delay;
        private Func<CancellationToken> _getCancellationToken;
        private Action _nextCycleCallback;

        public SynchronousDelayedEngineController(int milliseconds)
        {
            _delay = milliseconds;
        }

        public SynchronousDelayedEngineController(TimeSpan delay)
            : this((int)delay.TotalMilliseconds)
        {
        }

        public void WaitForNextExecution()
        {
            // Example: a delay of 100 with 130 elapsed gives a remaining of -30, so
            // OverlappedMilliseconds is 30 and there is no wait. On the first call the stopwatch
            // has not run, so the whole delay is waited.
            var remaining = _sinceLastCycle.IsRunning ? _delay - (int)_sinceLastCycle.ElapsedMilliseconds : _delay;
            OverlappedMilliseconds = Math.Max(0, -remaining);
            if (remaining > 0)
            {
                LogicController.SpinWait.Wait(Token, remaining);
            }

            // Restarting after the wait times the next cycle from here, including the callback.
            _sinceLastCycle.Restart();
            if (_nextCycleCallback != null)
                _nextCycleCallback();
        }

        public int OverlappedMilliseconds { get; private set; }

        public bool Overlapped { get { return OverlappedMilliseconds > 0; } }

        public bool Stop { get { return Token.IsCancellationRequested; } }

        private CancellationToken Token
        {
            // Without a registered callback the token is never cancelled, so Stop stays false.
            get { return _getCancellationToken != null ? _getCancellationToken() : CancellationToken.None; }
        }

        public void RegisterGetTokenCallback(Func<CancellationToken> getCancellationToken)
        {
            _getCancellationToken = getCancellationToken;
        }

        public void RegisterNextCycleCallback(Action nextCycleCallback)
        {
            _nextCycleCallback = nextCycleCallback;
        }

        public void SetDelay(int milliseconds)
        {
            // A new delay takes effect at the next wait.
            _delay = milliseconds;
        }
    }
}
