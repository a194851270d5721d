/*
 * Base class for the simulation modes. Subclasses install a clock with UseClock and an engine
 * controller with UseController in their constructors, a caller registers one engine callback, and
 * Start builds a fresh FollowUpChainsOnlyEngine from these. The engine and the callback are
 * accessed under a single lock. Dispose stops the engine and puts back the layout's original
 * clock.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Engine;

    public abstract class SimulationController : ISimulationController
    {
        private readonly Layout _layout;
        private readonly object _lockObject = new object ();
        private IEngineController _controller;
        private readonly IDateTimeProvider _oldDateTimeProvider;
        private IEngineCallback _callback;
        private FollowUpChainsOnlyEngine _engine;

        protected SimulationController(Layout layout)
        {
            _layout = layout;
            // This is captured before any subclass constructor calls UseClock, so it holds the
            // layout's clock from before the simulation.
            _oldDateTimeProvider = layout.Context.DateTimeProvider;
        }

        public void UseController(IEngineController controller)
        {
            _controller = controller;
        }

        public void UseClock(IDateTimeProvider dateTimeProvider)
        {
            _layout.Context.DateTimeProvider = dateTimeProvider;
        }

        public void RegisterCallback(IEngineCallback callback)
        {
            lock(_lockObject)
            {
                // Only one callback can be registered at a time; a second registration throws
                // until the first is unregistered.
                if(_callback != null) throw new NotSupportedException("Callback already registered");
                _callback = callback;
            }
        }

        public void UnregisterCallback(IEngineCallback callback)
        {
            lock(_lockObject)
            {
                // Passing a different instance leaves the registered callback in place.
                if(ReferenceEquals(_callback, callback)) _callback = null;
            }
        }

        public virtual void Start(DateTime startTime)
        {
            // Stop is virtual, so a subclass override runs here too, and any previous engine is
            // stopped first. The callback must be registered before Start, because it is handed to
            // the engine only at this point.
            Stop();
            lock(_lockObject)
            {
                _engine = new FollowUpChainsOnlyEngine(_layout, _controller, null, null, 0, _callback);
                _engine.Start();
            }
        }

        public virtual void Stop(bool withReset = false)
        {
            lock(_lockObject)
            {
                if(_engine != null)
                {
                    _engine.Stop();
                    If.Has(withReset, () =>
                    {
                        _engine.Reset(false);
                    });
                    _engine = null;
                }
            }
        }

        public virtual void Reset()
        {
            lock(_lockObject)
            {
                _engine.Reset(false);
            }
        }

        public abstract void SetCurrentTime(DateTime newNow);

        public virtual void TriggerNext()
        { }

        public IDateTimeProvider Clock
        {
            get { return _layout.Context.DateTimeProvider; }
        }

        public void Dispose()
        {
            Stop();
            _layout.Context.DateTimeProvider = _oldDateTimeProvider;
        }
    }
}
