/*
 * Runs the layout on a fake clock that moves forward one hour per engine cycle, with the engine
 * controller built for one-second cycles.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using Dravevio.LogicController.Circuitry;
    using Dravevio.LogicController.Engine;

    public class FastMotionSimulationController : SimulationController
    {
        private readonly FakeClock _dateTimeProvider;

        public FastMotionSimulationController(Layout layout)
            : base(layout)
        {
            _dateTimeProvider = new FakeClock();
            UseClock(_dateTimeProvider);

            IEngineController controller = new SynchronousDelayedEngineController(TimeSpan.FromSeconds(1));
            controller.RegisterNextCycleCallback(NextCycleCallback);
            UseController(controller);
        }

        private void NextCycleCallback()
        {
            // Each engine cycle adds one hour, so ten cycles move simulated time ten hours
            // forward.
            _dateTimeProvider.Foreward(TimeSpan.FromHours(1));
        }

        public override void Start(DateTime startTime)
        {
            _dateTimeProvider.SetTo(startTime);
            base.Start(startTime);
        }

        public override void SetCurrentTime(DateTime newNow)
        {
            // Only the clock moves; the running engine is neither restarted nor reset.
            _dateTimeProvider.SetTo(newNow);
        }
    }
}
