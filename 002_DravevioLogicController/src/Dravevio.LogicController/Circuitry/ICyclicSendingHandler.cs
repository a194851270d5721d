using System;
using System.Collections.Generic;

namespace Dravevio.LogicController.Circuitry
{
    public interface ICyclicSendingHandler
    {
        void StartTimeToSend(ICyclicSendingComputer compi,DateTime now);
        void InitAll(IEnumerable<ICyclicSendingElement> outs);
        void ItsTimeToSend(DateTime time);
    }
}
