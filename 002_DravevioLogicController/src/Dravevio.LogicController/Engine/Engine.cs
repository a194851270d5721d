/*
 * Base for engines that run their calculation loop, the subclass's Executor, on a background task.
 * Start first stops any running task, then creates a fresh cancellation source and starts the task
 * under a lock. Stop cancels that source and waits for the task before disposing it. A subclass
 * polls TokenSource, reads StopImmediately, and calls NextSequence and IncreaseOverlapped to
 * update the counters.
 */
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public abstract class Engine : IEngine, IDisposable
    {
        private readonly List<InElement> _ins;
        private readonly List<OutElement> _outs;
        private readonly ILogger _logger;
        private readonly object _lockObject = new object();
        private CancellationTokenSource _cancellationTokenSource;
        private Task _executer;
        private ulong _overlappedCalculations;
        private bool _isRunning;
        private readonly IObjectRepository _repository;
        private ulong _sequenceCounter;
        protected abstract void Executor();
        private bool _immediateStop;

        public bool StopImmediately { get { return _immediateStop; } }

        protected List<OutElement> Outs { get { return _outs; } }
        protected CancellationTokenSource TokenSource { get { return _cancellationTokenSource; } }

        protected Engine(Layout layout, ILogger logger)
        {
            _logger = logger;
            _repository = layout.Repository;
            
            // The in and out elements are captured once, at construction. Elements added to the
            // repository later are not in these lists.
            _ins = Repository.GetAll<InElement>().ToList();
            _outs = Repository.GetAll<OutElement>().ToList();
        }

        ~Engine()
        {
            Stop();
        }

        public void Dispose()
        {
            Stop();
        }

        public ulong OverlappedCalculations { get { return _overlappedCalculations; } }
        public ulong SequenceCounter { get { return _sequenceCounter; } }
        public bool IsRunning { get { return _isRunning; } }
        public IObjectRepository Repository { get { return _repository; } }
        public IEnumerable<InElement> Ins { get { return _ins; } }

        public void Start()
        {
            // The flag is cleared before Stop, which writes it again only when an earlier token
            // source exists.
            _immediateStop = false;

            Stop();  // vorher etwaige Berechnung anhalten

            lock (_lockObject)
            {
                _cancellationTokenSource = new CancellationTokenSource();
                _executer = Task.Factory.StartNew(StartExecutor);
            }
        }

        protected void NextSequence()
        {
            _sequenceCounter++;
        }

        protected void IncreaseOverlapped(int milliseconds)
        {
            _overlappedCalculations++;
        }

        private void StartExecutor()
        {
            // This runs on the task's thread, so IsRunning can still be false briefly after Start
            // returns. The sequence counter restarts at zero on each run.
            _isRunning = true;
            _sequenceCounter = 0;
            Executor();
        }

        public void Stop(bool immediately = false)
        {
            // The lock is held through the waits, so a concurrent Start blocks until the old task
            // has ended or the waits run out.
            lock (_lockObject)
            {
                if (_cancellationTokenSource != null)
                {
                    _immediateStop = immediately;
                    _isRunning = false;
                    _cancellationTokenSource.Cancel();

                    if (_executer != null)
                    {
                        // Waits up to 2 s, then up to 10 s more after logging an error, then a
                        // final 10 s before the task is disposed and cleared.
                        if (!_executer.Wait(2000))
                        {
                            _logger.Error("Cannot finish engine task in expected time. Wait now for 10 sec.");
                            if (!_executer.Wait(10000))
                            {
                                _logger.Error("Cannot finish engine task in expected time. Wait now for 10 sec.");
                                _executer.Wait(10000);
                            }
                        }

                        _executer.Dispose();
                        _executer = null;
                    }
                }
            }
        }
    }
}
