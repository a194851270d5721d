/*
 * Measures the milliseconds between successive calls from the provider's TickCount. The first call
 * after construction or Reset only stores the tick and returns 0.
 */
namespace Dravevio.LogicController
{
    public class TickCountSpan
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        private int? _lastCall;

        public TickCountSpan(IDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public void Reset()
        {
            _lastCall = null;
        }

        public int MillisecondsSionceLastCall()
        {
            if (_lastCall.HasValue == false)
            {
                this._lastCall = _dateTimeProvider.TickCount;
                return 0;
            }

            var now = _dateTimeProvider.TickCount;
            var result = 0;

            if (now < _lastCall)
            {
                // Wrap case. Example: last 2147483643, now 3 gives (4 + 1) + 3 = 8.
                result = (int.MaxValue - _lastCall.Value + 1) + now;
            }
            else
            {
                result = now - _lastCall.Value;
            }
            _lastCall = now;
            return result;
        }
    }
}
