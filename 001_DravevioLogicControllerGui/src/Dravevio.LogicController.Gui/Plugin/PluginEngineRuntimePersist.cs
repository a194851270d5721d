/*
 * Stores the engine's runtime settings in device parameter instances, each found by its
 * parameter's Tag. Loads convert the stored value to the setting's type with Convert.ChangeType,
 * and saves write the value back, so each setting round-trips through the device's parameter
 * value. There is no state beyond the tag lookup, and Dispose releases nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Engine;
using Knx.Ets.Sdk.Project;

namespace Dravevio.LogicController.Gui.Plugin
{
    public class PluginEngineRuntimePersist : IEngineRuntimePersist
    {
        private const string InOperationId = "InOperation";
        private const string InOperationTimeId = "InOperationTime";
        private const string WaitTimeForSendingId = "WaitTimeForSending";
        private const string MinimumBetweenTelegramsId = "MinimumBetweenTelegrams";
        private const string CycleTimeId = "CycleTime";
        private const string UsePersistedDataId = "UsePasistedData";
        private readonly ILogger _logger;
        private readonly Dictionary<string, ParameterInstanceRef> _parameters;

        public PluginEngineRuntimePersist(Device device, ILogger logger)
        {
            _logger = logger;
            // Untagged parameters are skipped. Two parameters with the same tag make ToDictionary
            // throw, and a setting whose tag is absent throws KeyNotFoundException on load or
            // save.
            _parameters = device.ParameterInstanceRefs.Where(p => !string.IsNullOrEmpty(p.ParameterRef.Tag)).ToDictionary(p => p.ParameterRef.Tag);
        }

        public void Dispose()
        {
        }

        public ushort LoadEngineDelay()
        {
            // ChangeType throws OverflowException when the stored number does not fit, such as
            // 70000 for a ushort.
            return (ushort)Convert.ChangeType(_parameters[CycleTimeId].Value, typeof(ushort));
        }

        public bool LoadUsePersistedData()
        {
            // Unboxes directly, so the stored value must be a boxed uint, such as the 1u or 0u
            // written by SaveUsePersistedData.
            return (uint)_parameters[UsePersistedDataId].Value == 1;
        }

        public InOperationValue LoadInOperation()
        {
            // Read back through a byte, while the save side stores the enum as a uint.
            return (InOperationValue)(byte)Convert.ChangeType(_parameters[InOperationId].Value, typeof(byte));
        }

        public uint LoadInOperationTime()
        {
            return (uint)Convert.ChangeType(_parameters[InOperationTimeId].Value, typeof(uint));
        }

        public uint LoadWaitTimeForSending()
        {
            return (uint)Convert.ChangeType(_parameters[WaitTimeForSendingId].Value, typeof(uint));
        }

        public uint LoadMinimumTimeBetweenTelegrams()
        {
            return (uint)Convert.ChangeType(_parameters[MinimumBetweenTelegramsId].Value, typeof(uint));
        }

        public void SaveEngineDelay(ushort delay)
        {
            _parameters[CycleTimeId].Value = delay;
        }

        public void SaveUsePersistedData(bool persist)
        {
            _parameters[UsePersistedDataId].Value = persist ? 1u : 0u;
        }

        public void SaveInOperation(InOperationValue inOperation)
        {
            _parameters[InOperationId].Value = (uint)inOperation;
        }

        public void SaveInOperationTime(uint time)
        {
            _parameters[InOperationTimeId].Value = time;
        }

        public void SaveWaitTimeForSending(uint timeForSending)
        {
            _parameters[WaitTimeForSendingId].Value = timeForSending;
        }

        public void SaveMinimumTimeBetweenTelegrams(uint minimum)
        {
            _parameters[MinimumBetweenTelegramsId].Value = minimum;
        }
    }
}
