namespace Dravevio.LogicController.Engine
{
    using System;

    /// <summary>
    /// Freezes the clock for one engine cycle, so that all elements compute with the same time
    /// </summary>
    public class ClockSnapshot : IDisposable
    {
        private readonly IDateTimeProvider _clock;

        /// <summary>
        /// The snapshot starts here and ends on Dispose; a using block releases it even when the
        /// cycle throws.
        /// </summary>
        public ClockSnapshot(IDateTimeProvider clock)
        {
            _clock = clock;
            _clock.StartSnapshot();
        }

        public void Dispose()
        {
            _clock.StopSnapshot();
        }
    }
}
