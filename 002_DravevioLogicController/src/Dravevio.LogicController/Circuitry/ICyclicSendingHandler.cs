/*
 * Coordinates cyclic sending. InitAll binds the elements, StartTimeToSend registers a computer
 * with the current time, and ItsTimeToSend is called with a time.
 */
using System;
using System.Collections.Generic;

namespace Dravevio.LogicController.Circuitry
{
    public interface ICyclicSendingHandler
    {
        void StartTimeToSend(ICyclicSendingComputer computer,DateTime now);
        void InitAll(IEnumerable<ICyclicSendingElement> outs);
        void ItsTimeToSend(DateTime time);
    }
}
