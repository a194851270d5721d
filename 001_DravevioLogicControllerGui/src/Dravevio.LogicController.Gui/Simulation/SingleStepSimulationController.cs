/*
 * Advances the engine only on request: each TriggerNext moves the fake clock forward by the
 * current calculation delay and then lets the engine run one step.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Engine;

    public class SingleStepSimulationController : SimulationController
    {
        private readonly Func<TimeSpan> _calculationDelay;
        private readonly SingleStepEngineController _controller;
        private readonly FakeClock _dateTimeProvider;
        private bool _started;

        public SingleStepSimulationController(Layout layout, Func<TimeSpan> calculationDelay)
            : base(layout)
        {
            _dateTimeProvider = new FakeClock();
            UseClock(_dateTimeProvider);

            _controller = new SingleStepEngineController();
            UseController(_controller);
            _calculationDelay = calculationDelay;
        }

        public override void TriggerNext()
        {
            _dateTimeProvider.Foreward(_calculationDelay());
            _controller.TriggerNext();
        }

        public override void Start(DateTime startTime)
        {
            _dateTimeProvider.SetTo(startTime);
            base.Start(startTime);
            // This flag makes Stop run at most once per start. Simulator.Stop stops with reset,
            // then Dispose calls Stop again and finds the flag false. The Stop call inside
            // base.Start also passes through this override.
            _started = true;
        }

        public override void Stop(bool withReset = false)
        {
            if(_started)
            {
                // The step controller is told to stop before the engine itself is stopped.
                _controller.TriggerStop();
                base.Stop(withReset);
                _started = false;
            }
        }

        public override void SetCurrentTime(DateTime newNow)
        {
            _dateTimeProvider.SetTo(newNow);
        }
    }
}
