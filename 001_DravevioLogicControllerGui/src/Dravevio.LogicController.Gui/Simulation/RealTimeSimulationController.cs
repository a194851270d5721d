/*
 * Runs the layout on a FakeRealTimeClock started at the requested time, with no per-cycle clock
 * callback.
 */
namespace Dravevio.LogicController.Gui.Simulation
{
    using System;
    using Circuitry;
    using Engine;

    public class RealTimeSimulationController : SimulationController
    {
        private readonly FakeRealTimeClock _dateTimeProvider;

        public RealTimeSimulationController(Layout layout, Func<TimeSpan> calculationDelay)
            : base(layout)
        {
            _dateTimeProvider = new FakeRealTimeClock();
            UseClock(_dateTimeProvider);

            // The delay function is read only once, here, so later changes to it do not reach this
            // controller.
            IEngineController controller = new SynchronousDelayedEngineController(calculationDelay());
            UseController(controller);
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
