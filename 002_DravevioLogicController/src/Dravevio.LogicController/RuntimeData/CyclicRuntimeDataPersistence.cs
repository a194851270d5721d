/*
 * Runs a persistence callback on a repeating timer that Start creates and that Stop or Dispose
 * releases, so it stops firing.
 */
using System;
using System.Threading;

namespace Dravevio.LogicController.RuntimeData
{
    public class CyclicRuntimeDataPersistence : IDisposable
    {
        private readonly Action _persister;
        private readonly TimeSpan _checkInterval;

        private Timer _checkTimer;

        public CyclicRuntimeDataPersistence(Action persister, int checkIntervalInMinutes)
        {
            _persister = persister;
            _checkInterval = TimeSpan.FromMinutes(checkIntervalInMinutes);
        }

        public void Start()
        {
            // The first call happens one interval after Start, not at once, and then every
            // interval; the callback runs on a thread-pool thread, so the persister must tolerate
            // that.
            _checkTimer = new Timer(_ => _persister.Invoke(),
               null,
               _checkInterval,
               _checkInterval);
        }

        public void Stop()
        {
            if (_checkTimer != null)
            {
                _checkTimer.Dispose();
                _checkTimer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
