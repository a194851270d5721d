/*
 * Runs the layout on a fake clock, with the engine controller built for ten-second cycles; each
 * cycle advances the clock by the calculation delay.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Engine;

    public class SlowMotionSimulationController : SimulationController
    {
        private readonly Func<TimeSpan> _calculationDelay;
        private readonly FakeClock _dateTimeProvider;

        public SlowMotionSimulationController(Layout layout, Func<TimeSpan> calculationDelay)
            : base(layout)
        {
            _dateTimeProvider = new FakeClock();
            UseClock(_dateTimeProvider);

            IEngineController controller = new SynchronousDelayedEngineController(TimeSpan.FromSeconds(10));
            controller.RegisterNextCycleCallback(NextCycleCallback);
            UseController(controller);
            _calculationDelay = calculationDelay;
        }

        private void NextCycleCallback()
        {
            // The delay function is read on every cycle, so a changed delay takes effect at the
            // next cycle; a one-minute delay moves the clock one minute per cycle.
            _dateTimeProvider.Foreward(_calculationDelay());
        }

        public override void Start(DateTime startTime)
        {
            // The clock is set before base.Start so the engine begins at startTime.
            _dateTimeProvider.SetTo(startTime);
            base.Start(startTime);
        }

        public override void SetCurrentTime(DateTime newNow)
        {
            _dateTimeProvider.SetTo(newNow);
        }
    }
}
