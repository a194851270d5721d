/*
 * A countdown over the provider's TickCount: WaitFor stores the start tick and the delay, cutting
 * off fractions of a millisecond. Remaining is the delay minus the ticks elapsed since then.
 * Before WaitFor or after Reset, Remaining is 0, so IsTimedOut is true.
 */
namespace Dravevio.LogicController
{
    using System;

    public class TickCountClock
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        private int? _started;
        private int? _delay;

        public TickCountClock(IDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public void WaitFor(TimeSpan span)
        {
            this._started = this._dateTimeProvider.TickCount;
            _delay = (int)span.TotalMilliseconds;
        }

        public void Reset()
        {
            _delay = null;
            _started = null;
        }

        public bool IsTimedOut
        {
            get
            {
                return this.Remaining <= 0;
            }
        }

        public int Remaining
        {
            get
            {
                if (this._started.HasValue == false || this._delay.HasValue == false)
                {
                    return 0;
                }

                var actual = _dateTimeProvider.TickCount;
                if (actual < this._started.Value)
                {
                    // The counter wrapped, so elapsed is the ticks up to the wrap plus actual.
                    // Example: start 2147483638, delay 100, actual 5 gives 100 - 10 - 5 = 85.
                    return (_delay.Value - (int.MaxValue - _started.Value + 1) - actual);
                }

                return (_started.Value + _delay.Value - actual);
            }
        }

        public bool IsStarted
        {
            get
            {
                return _started.HasValue;
            }
        }
    }
}
