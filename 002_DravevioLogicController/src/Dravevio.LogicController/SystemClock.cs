/*
 * Supplies the current date, time and tick count, and can freeze them: StartSnapshot records both
 * values, and Now and TickCount return the recorded ones until StopSnapshot, while the validity
 * flags start true and change only through their setters.
 */
using System;
using System.Threading;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController
{
    public class SystemClock : IDateTimeProvider
    {
        public DateTime Now
        {
            get
            {
                if (_snapshot != null)
                {
                    return _snapshot.Now;
                }
                return DateTime.Now;
            }
        }

        public int TickCount
        {
            get
            {
                if (_snapshot != null)
                {
                    return _snapshot.TickCount;
                }
                return System.Environment.TickCount;
            }
        }

        public DateTime Undefined
        {
            get { return DateTime.MinValue; }
        }

        public bool IsUndefined(DateTime thisOne)
        {
            return thisOne == Undefined;
        }

        public bool IsInitialized { get { return true; } }
        
        /// <summary>
        /// Hands the span to SpinWait.Wait as whole milliseconds, dropping any fraction, instead of
        /// shifting the reported time.
        /// </summary>
        public void Foreward(TimeSpan amount)
        {
            SpinWait.Wait(default(CancellationToken), (int)amount.TotalMilliseconds);
        }

        private SnapshotInfo _snapshot;

        public void StartSnapshot()
        {
            // The snapshot reads Now and TickCount from this clock, so starting again during an
            // active snapshot copies the old frozen values.
            _snapshot = new SnapshotInfo(this);
        }

        public void StopSnapshot()
        {
            _snapshot = null;
        }

        private bool _timeIsValid = true;
        private bool _dateIsValid = true;
        public bool TimeIsValid
        {
            get { return _timeIsValid;}
            set { _timeIsValid = value;}
        }

        public bool DateIsValid
        {
            get { return _dateIsValid;}
            set { _dateIsValid = value;}
        }
    }
}
