/*
 * Copies six engine settings from the static EngineRuntime at construction, lets the dialog change
 * the copy and writes all six back only in Apply. Two of them are range-checked on every set; a
 * refused value throws and the stored value stays as it was.
 */
using System;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// The device settings dialog: edits a copy of the engine's runtime settings and hands them to
    /// <see cref="EngineRuntime"/> on <see cref="Apply"/>; the plug-in keeps them with the device's parameters.
    /// </summary>
    public class ChangeDeviceSettingsViewModel
    {
        private uint _waitTimeForSending;
        private uint _minimumTimeBetweenTelegrams;

        public ChangeDeviceSettingsViewModel()
        {
            EngineDelay = EngineRuntime.EngineDelay;
            UsePersistedData = EngineRuntime.UsePersistedData;
            InOperationValue = EngineRuntime.InOperationValue;
            InOperationTime = EngineRuntime.InOperationTime;
            // The backing fields are filled directly, so values loaded from EngineRuntime skip the
            // range check.
            _waitTimeForSending = EngineRuntime.WaitTimeForSending;
            _minimumTimeBetweenTelegrams = EngineRuntime.MinimumTimeBetweenTelegrams;
        }

        public ushort EngineDelay { get; set; }

        public bool UsePersistedData { get; set; }

        public InOperationValue InOperationValue { get; set; }

        public uint InOperationTime { get; set; }

        /// <summary>
        /// A value out of the device's range is refused (the binding shows the message)
        /// </summary>
        public uint WaitTimeForSending
        {
            get { return _waitTimeForSending; }
            // InRange throws before the assignment, so a refused value never reaches the field.
            set { _waitTimeForSending = InRange(value, Statics.WaitTimeForSendingMin, Statics.WaitTimeForSendingMax, ErrorText.WaitTimeBeforeSendingRangeFault); }
        }

        public uint MinimumTimeBetweenTelegrams
        {
            get { return _minimumTimeBetweenTelegrams; }
            set { _minimumTimeBetweenTelegrams = InRange(value, Statics.MinimumTimeBetweenTelegramsMin, Statics.MinimumTimeBetweenTelegramsMax, ErrorText.MinimumTimeBetweenTelegramsRangeFault); }
        }

        public void Apply()
        {
            // Every setting is written back, changed or not.
            EngineRuntime.EngineDelay = EngineDelay;
            EngineRuntime.UsePersistedData = UsePersistedData;
            EngineRuntime.InOperationValue = InOperationValue;
            EngineRuntime.InOperationTime = InOperationTime;
            EngineRuntime.WaitTimeForSending = WaitTimeForSending;
            EngineRuntime.MinimumTimeBetweenTelegrams = MinimumTimeBetweenTelegrams;
        }

        private static uint InRange(uint value, uint min, uint max, string rangeFault)
        {
            // Bounds are inclusive: with min 10 and max 100, 10 and 100 pass and 101 throws. The
            // fault text gets min as {0} and max as {1}.
            if (value < min || value > max)
            {
                throw new ArgumentException(string.Format(rangeFault, min, max));
            }

            return value;
        }
    }
}
