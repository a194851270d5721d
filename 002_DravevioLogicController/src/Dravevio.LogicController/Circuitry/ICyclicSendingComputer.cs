/*
 * Contract for a computer that sends its last value on a cycle, exposes its Duration and binds to
 * a handler through Init.
 */
using System;

namespace Dravevio.LogicController.Circuitry
{
    public interface ICyclicSendingComputer
    {
        TimeSpan Duration { get; }
        void SendLastValue();
        void StartCyclicSending();
        void Init(ICyclicSendingHandler handler);
    }
}
