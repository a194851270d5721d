using System;
using Dravevio.LogicController.Circuitry.Values;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// A computer that waits on the engine's clock; the remaining time is runtime data
    /// </summary>
    public abstract class TimerComputer : RuntimeDataComputer
    {
        public const string RemainingKey = "Remaining";
        private readonly IElement _element;
        private TickCountClock _clock;

        protected TimerComputer(IElement element)
        {
            _element = element;
            PointValue = new ConnectionPointValueProvider(element);
            _clock = new TickCountClock(element.Context.DateTimeProvider);
            PersistHandler.Register(RemainingKey, (value, _) => Restart((int)value), () => Remaining);
        }

        protected ConnectionPointValueProvider PointValue { get; private set; }

        public int Remaining => _clock.Remaining;

        public bool IsRunning => _clock.IsStarted;

        /// <summary>
        /// The time is over and the element must be computed
        /// </summary>
        public bool IsDue => _clock.IsStarted && _clock.IsTimedOut;

        /// <summary>
        /// Starts the time on the clock the context has now (the editor's simulation brings its own)
        /// </summary>
        protected void Start(double seconds)
        {
            _clock = new TickCountClock(_element.Context.DateTimeProvider);
            _clock.WaitFor(TimeSpan.FromSeconds(seconds));
            PersistHandler.TrackChanged();
        }

        protected void Stop()
        {
            _clock.Reset();
            PersistHandler.TrackChanged();
        }

        private void Restart(int remaining)
        {
            if (remaining > 0)
            {
                _clock = new TickCountClock(_element.Context.DateTimeProvider);
                _clock.WaitFor(TimeSpan.FromMilliseconds(remaining));
            }
            else
            {
                _clock.Reset();
            }
        }

        public override void Reset(bool withTriggerChanged)
        {
            PersistHandler.ResetValues(withTriggerChanged);
        }
    }
}
