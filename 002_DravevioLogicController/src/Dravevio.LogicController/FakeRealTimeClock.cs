/*
 * Clock whose reported time can be set or moved forward while it keeps running at real speed. Now
 * is the faked base plus the real time elapsed since the last anchor. TickCount adds up real tick
 * deltas plus every manual jump in one counter. While a snapshot exists, both values come from the
 * SnapshotInfo taken at StartSnapshot.
 */
namespace Dravevio.LogicController
{
    using System;

    public class FakeRealTimeClock : IDateTimeProvider
    {
        public FakeRealTimeClock()
        {
            _faked = _real = DateTime.Now;
            _tickCount = new TickCount(System.Environment.TickCount);
            _lastTickCount = (int)_tickCount;
        }

        /// <summary>
        /// If the clock was set to 08:00 when real time was 12:00, then at a real 12:05 this
        /// returns 08:05.
        /// </summary>
        public System.DateTime Now { get { return _snapShot == null ? _faked + (System.DateTime.Now - _real) : _snapShot.Now; } }

        public int TickCount
        {
            get
            {
                if (_snapShot != null)
                {
                    return _snapShot.TickCount;
                }

                // Adds only the real ticks since the last read. Subtraction is unchecked, so the
                // difference stays correct when Environment.TickCount wraps.
                int environmentTickCount = System.Environment.TickCount;
                _tickCount.Add(environmentTickCount - _lastTickCount);
                _lastTickCount = environmentTickCount;
                return (int)_tickCount;
            }
        }

        public DateTime Undefined { get { return DateTime.MinValue; } }

        public bool IsUndefined(DateTime thisOne)
        {
            return thisOne == Undefined;
        }

        public bool IsInitialized { get { return true; } }

        public void SetTo(DateTime newNow)
        {
            DateTime realNow = DateTime.Now;
            // Moves the tick counter by the jump between the current faked time and newNow. Going
            // from 10:00 to 10:01 adds 60000 ms, so ticks stay consistent with Now.
            _tickCount.Add((newNow - (_faked + (realNow - _real))).TotalMilliseconds);
            _real = realNow;
            _faked = newNow;
        }

        public void Foreward(TimeSpan amount)
        {
            // Advances the ticks and the faked base by the same amount, so both move together.
            _tickCount.Add(amount.TotalMilliseconds);
            _faked += amount;
        }


        public void StartSnapshot()
        {
            _snapShot = new SnapshotInfo(this);
        }

        public void StopSnapshot()
        {
            _snapShot = null;
        }

        public bool TimeIsValid { get { return _timeIsValid; } set { _timeIsValid = value; } }

        public bool DateIsValid { get { return _dateIsValid; } set { _dateIsValid = value; } }
        

        private SnapshotInfo _snapShot;

        private DateTime _faked;

        private DateTime _real;

        private readonly TickCount _tickCount;

        private int _lastTickCount;

        private bool _timeIsValid = true;

        private bool _dateIsValid = true;
    }
}
