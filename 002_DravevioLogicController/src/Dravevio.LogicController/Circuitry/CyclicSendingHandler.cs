/*
 * Keeps a due time for each cyclic-sending computer. ItsTimeToSend resends the last value of every
 * computer that is due at or before the given time, then schedules it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// Sends the last value of the cyclic sending out elements again each time their cycle has passed
    /// </summary>
    public class CyclicSendingHandler : ICyclicSendingHandler
    {
        private readonly Dictionary<ICyclicSendingComputer, DateTime> _nextSending = new Dictionary<ICyclicSendingComputer, DateTime>();

        public void StartTimeToSend(ICyclicSendingComputer computer, DateTime now)
        {
            _nextSending[computer] = now + computer.Duration;
        }

        public void InitAll(IEnumerable<ICyclicSendingElement> outs)
        {
            outs.Foreach(element => element.Init(this));
        }

        public void ItsTimeToSend(DateTime time)
        {
            // The due computers are copied to a list first, because rescheduling writes to the
            // dictionary, which must not change while it is enumerated.
            _nextSending.Where(pair => pair.Value <= time).Select(pair => pair.Key).ToList().Foreach(computer =>
            {
                computer.SendLastValue();
                // The next time is counted from the call time: due 10:00:00 with a 5 s Duration
                // and called at 10:00:02, the next send is due at 10:00:07.
                StartTimeToSend(computer, time);
            });
        }
    }
}
