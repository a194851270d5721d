/*
 * Runs a layout in simulation. Start picks a controller for the requested speed, registers an
 * ElementUpdater callback and starts the controller. Stop tears the controller down, and its
 * Dispose restores the layout's clock. Simulation mode means a controller is present, and the
 * optional clockChanged action runs whenever the clock is installed, restored or set.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using Dravevio.LogicController.Gui.Elements;

    public class Simulator
    {
        private readonly Func<Layout> _layout;
        private readonly Func<TimeSpan> _calculationDelay;
        private readonly Action _clockChanged;
        private IEngineCallback _engineCallback;
        private ISimulationController _controller;

        public Simulator(Func<Layout> layout, Func<TimeSpan> calculationDelay, Action clockChanged = null)
        {
            _layout = layout;
            _calculationDelay = calculationDelay;
            _clockChanged = clockChanged;
        }

        public void Start(DateTime startTime, SimulationSpeed speed)
        {
            // Any running simulation is torn down first, so calling Start again switches speed.
            Stop();

            var layout = _layout();
            switch(speed)
            {
                case SimulationSpeed.SingleStep:
                    _controller = new SingleStepSimulationController(layout.RuntimeLayout, _calculationDelay);
                    break;
                case SimulationSpeed.Slow:
                    _controller = new SlowMotionSimulationController(layout.RuntimeLayout, _calculationDelay);
                    break;
                case SimulationSpeed.Realtime:
                    _controller = new RealTimeSimulationController(layout.RuntimeLayout, _calculationDelay);
                    break;
                case SimulationSpeed.Fast:
                    // Fast mode ignores the calculation delay.
                    _controller = new FastMotionSimulationController(layout.RuntimeLayout);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("speed");
            }
            _engineCallback = new ElementUpdater(layout.Repository, _clockChanged);
            // The callback is registered before Start because the controller hands it to the
            // engine it creates there.
            _controller.RegisterCallback(_engineCallback);
            _controller.Start(startTime);
            If.NotNull(_clockChanged, () => _clockChanged());
        }

        public bool IsInSimulationMode
        {
            get{ return _controller != null; }
        }

        public IDateTimeProvider Clock
        {
            get
            {
                if(!IsInSimulationMode) return null;
                return _controller.Clock;
            }
        }

        public void Stop()
        {
            if(_controller != null)
            {
                // Order matters: stop with reset first, then unregister, then Dispose, which stops
                // once more and puts the original clock back.
                _controller.Stop(withReset: true);
                _controller.UnregisterCallback(_engineCallback);
                _controller.Dispose();
                _controller = null;
                _engineCallback = null;
                If.NotNull(_clockChanged, () => _clockChanged());
            }
        }

        public void Step()
        {
            if(!IsInSimulationMode) return;
            // Of the four controllers Start creates, only the single-step one overrides
            // TriggerNext; the other three ignore it.
            _controller.TriggerNext();
        }

        public void SetCurrentTime(DateTime newTime)
        {
            if(!IsInSimulationMode) return;
            _controller.SetCurrentTime(newTime);
            If.NotNull(_clockChanged, () => _clockChanged());
        }
    }
}
