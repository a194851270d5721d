/*
 * Captures the clock's Now and TickCount once at construction, so both can be read back later as a
 * fixed pair.
 */
using System;

namespace Dravevio.LogicController
{
    internal class SnapshotInfo
    {
        private readonly DateTime _now;
        private readonly int _tickCount;

        public SnapshotInfo(IDateTimeProvider clock)
        {
            _now = clock.Now;
            _tickCount = clock.TickCount;
        }

        public DateTime Now
        {
            get { return _now; }
        }

        public int TickCount
        {
            get { return _tickCount; }
        }
    }
}
