using Dravevio.LogicController.Engine;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The device settings dialog: edits a copy of the engine's runtime settings and hands them to
    /// <see cref="EngineRuntime"/> on <see cref="Apply"/>; the plug-in keeps them with the device's parameters.
    /// </summary>
    public class ChangeDeviceSettingsViewModel
    {
        public ChangeDeviceSettingsViewModel()
        {
            EngineDelay = EngineRuntime.EngineDelay;
            UsePersistedData = EngineRuntime.UsePersistedData;
            InOperationValue = EngineRuntime.InOperationValue;
            InOperationTime = EngineRuntime.InOperationTime;
            WaitTimeForSending = EngineRuntime.WaitTimeForSending;
            MinimumTimeBetweenTelegrams = EngineRuntime.MinimumTimeBetweenTelegrams;
        }

        public ushort EngineDelay { get; set; }

        public bool UsePersistedData { get; set; }

        public InOperationValue InOperationValue { get; set; }

        public uint InOperationTime { get; set; }

        public uint WaitTimeForSending { get; set; }

        public uint MinimumTimeBetweenTelegrams { get; set; }

        public void Apply()
        {
            EngineRuntime.EngineDelay = EngineDelay;
            EngineRuntime.UsePersistedData = UsePersistedData;
            EngineRuntime.InOperationValue = InOperationValue;
            EngineRuntime.InOperationTime = InOperationTime;
            EngineRuntime.WaitTimeForSending = WaitTimeForSending;
            EngineRuntime.MinimumTimeBetweenTelegrams = MinimumTimeBetweenTelegrams;
        }
    }
}
