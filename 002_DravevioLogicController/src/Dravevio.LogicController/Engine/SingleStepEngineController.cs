/*
 * Runs the engine one cycle per external trigger. The engine side calls WaitForNextExecution,
 * which blocks on an auto-reset event until TriggerNext or TriggerStop signals it, and then runs
 * the registered next-cycle callback. CalculationFinished handlers are combined lock-free. Delay,
 * overlap and the cancellation-token callback are constants or no-ops here.
 */
namespace Dravevio.LogicController.Engine
{
    using System;
    using System.Threading;

    public class SingleStepEngineController : IEngineController
    {
        #region Privates

        /// <summary>
        /// Starts unsignaled, so the first wait blocks. Each Set releases one WaitOne and resets by
        /// itself, and several Sets made before a wait collapse into one release.
        /// </summary>
        private readonly AutoResetEvent _wait = new AutoResetEvent(false);
        private Action _calculationFinished;
        /// <summary>
        /// Set by TriggerNext and never reset to false in this class.
        /// </summary>
        private bool _triggeredNext;
        /// <summary>
        /// WaitForNextExecution does not read this flag; it is only exposed through Stop.
        /// </summary>
        private bool _stop;
        private Action _nextCycleCallback;

        #endregion Privates

        #region Publics

        public void TriggerNext()
        {
            // If no thread is waiting yet, the signal is kept, and the next WaitForNextExecution
            // returns at once.
            _triggeredNext = true;
            _wait.Set();
        }

        public void WaitForNextExecution()
        {
            // Hands If.Has the condition "a step was triggered and a handler exists" together with
            // the handlers, before the thread blocks.
            If.Has(_triggeredNext && _calculationFinished != null, _calculationFinished);

            _wait.WaitOne();
            // Runs after every wake-up, including the one caused by TriggerStop.
            if(_nextCycleCallback != null)
                _nextCycleCallback();
        }   

        #endregion Publics

        #region IEngineController Members

        /// <summary>
        /// The add and remove accessors share one pattern. Each reads the current delegate, builds
        /// the combined or reduced delegate, and swaps it in only if the field is still unchanged.
        /// If another thread changed it in between, the loop retries with the value that won.
        /// </summary>
        public event Action CalculationFinished
        {
            add
            {
                // Make sure adding is thread safe
                Action action = _calculationFinished;
                Action assumed;
                do
                {
                    assumed = action;
                    Action other = (Action)Delegate.Combine(assumed, value);
                    action = Interlocked.CompareExchange(ref _calculationFinished, other, assumed);
                } while(action != assumed);
            }
            remove
            {
                // Make sure removing is thread safe
                Action action = _calculationFinished;
                Action assumed;
                do
                {
                    assumed = action;
                    Action other = (Action)Delegate.Remove(assumed, value);
                    action = Interlocked.CompareExchange(ref _calculationFinished, other, assumed);
                } while(action != assumed);
            }
        }

        /// <summary>
        /// In single-step mode cycles never overlap, so both overlap members are constant.
        /// </summary>
        public int OverlappedMilliseconds { get { return 0; } }

        public bool Overlapped { get { return false; } }

        public bool Stop { get { return _stop; } }


        /// <summary>
        /// The token callback is ignored in this controller.
        /// </summary>
        public void RegisterGetTokenCallback(Func<CancellationToken> getCancellationToken)
        {
        }

        public void RegisterNextCycleCallback(Action nextCycleCallback)
        {
            _nextCycleCallback = nextCycleCallback;
        }

        /// <summary>
        /// Has no effect, because stepping is driven by TriggerNext rather than by a timer.
        /// </summary>
        public void SetDelay(int milliseconds)
        {
        }

        public void TriggerStop()
        {
            // Also signals the event, so a thread blocked in WaitForNextExecution returns, and the
            // next-cycle callback still runs once.
            _stop = true;
            _wait.Set();
        }

        #endregion
    }
}
