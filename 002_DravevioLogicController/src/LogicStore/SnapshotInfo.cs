using System;

namespace Dravevio.LogicController
{
    internal class SnapshotInfo
    {
        private readonly DateTime _now;
        private readonly int _tickCount;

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
