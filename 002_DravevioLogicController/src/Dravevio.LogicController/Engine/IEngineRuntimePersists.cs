/*
 * Stores engine runtime settings as matched Load and Save pairs: engine delay, whether persisted
 * data is used, in-operation mode and time, wait time before sending, and minimum time between
 * telegrams.
 */
using System;

namespace Dravevio.LogicController.Engine
{
    /// <summary>
    /// In-operation mode stored as a byte: not sending, or sending 0 or 1 cyclically.
    /// </summary>
    public enum InOperationValue : byte
    {
        NotSending,
        SendingValue0Cyclically,
        SendingValue1Cyclically
    }

    public interface IEngineRuntimePersist : IDisposable
    {
        ushort LoadEngineDelay();
        bool LoadUsePersistedData();
        InOperationValue LoadInOperation();
        uint LoadInOperationTime();
        uint LoadWaitTimeForSending();
        uint LoadMinimumTimeBetweenTelegrams();

        void SaveEngineDelay(ushort delay);
        void SaveUsePersistedData(bool persist);
        void SaveInOperation(InOperationValue inOperation);
        void SaveInOperationTime(uint time);
        void SaveWaitTimeForSending(uint timeForSending);
        void SaveMinimumTimeBetweenTelegrams(uint minimum);
    }
}
