/*
 * Keeps the engine's runtime settings in static fields shared by the whole process: the engine
 * delay, the persisted-data switch, the in-operation value and time, the send wait time and the
 * minimum time between telegrams. Each setter stores a value only when it differs from the current
 * one, and then sets the Changed flag. Nothing in this class clears that flag. The static
 * constructor seeds every field through Default. Save pushes the current values through an
 * IEngineRuntimePersist, and Load pulls them back the same way. Load and Default write the fields
 * directly, so neither of them affects Changed.
 */
namespace Dravevio.LogicController.Engine
{
    public static class EngineRuntime
    {
        public static ushort EngineDelay
        {
            get { return _engineDelay; }
            set
            {
                // Equals boxes both values and compares them by value. Setting a delay of 100 when
                // it is already 100 returns here without touching Changed.
                if(!Equals(_engineDelay, value))
                {
                    _engineDelay = value;
                    // Once set, the flag stays true for the rest of the process, because Load and
                    // Default bypass the setters.
                    _changed = true;
                }
            }
        }

        public static bool UsePersistedData
        {
            get { return _usePersistedData; }
            set
            {
                if(!Equals(_usePersistedData, value))
                {
                    _usePersistedData = value;
                    _changed = true;
                }
            }
        }

        public static InOperationValue InOperationValue
        {
            get { return _inOperationValue; }
            set
            {
                if(!Equals(_inOperationValue, value))
                {
                    _inOperationValue = value;
                    _changed = true;
                }
            }
        }

        public static uint InOperationTime
        {
            get { return _inOperationTime; }
            set
            {
                if(!Equals(_inOperationTime, value))
                {
                    _inOperationTime = value;
                    _changed = true;
                }
            }
        }

        public static uint WaitTimeForSending
        {
            get { return _waitTimeForSending; }
            set
            {
                if(!Equals(_waitTimeForSending, value))
                {
                    _waitTimeForSending = value;
                    _changed = true;
                }
            }
        }

        public static uint MinimumTimeBetweenTelegrams
        {
            get { return _minimumTimeBetweenTelegrams; }
            set
            {
                if(!Equals(_minimumTimeBetweenTelegrams, value))
                {
                    _minimumTimeBetweenTelegrams = value;
                    _changed = true;
                }
            }
        }

        /// <summary>
        /// True after any property setter has changed a value since the class was first used. It is
        /// not raised by Load or Default, even when they replace every value.
        /// </summary>
        public static bool Changed { get { return _changed; } }

        #region Save/Load

        /// <summary>
        /// These name fields are assigned once in the static constructor.
        /// </summary>
        private static string SettingsElementName;
        
        private static string DelayAttributeName;
        private static ushort _engineDelay;
       
        private static string UsePersistedDataAttributeName;
        private static bool _usePersistedData;
        
        private static string InOperationValueAttributeName;
        private static InOperationValue _inOperationValue;

        private static string InOperationTimeAttributeName;
        private static uint _inOperationTime;

        private static string WaitTimeForSendingAttributeName;
        private static uint _waitTimeForSending;

        private static string MinimumTimeBetweenTelegramsAttributeName;
        private static uint _minimumTimeBetweenTelegrams;

        private static bool _changed;


        /// <summary>
        /// Runs once, before the first use of the class, so every property reads the Statics
        /// defaults until Load or a setter replaces them.
        /// </summary>
        static EngineRuntime()
        {
            SettingsElementName = "Settings";
            DelayAttributeName = "Delay";
            UsePersistedDataAttributeName = "UsePersistedData";
            InOperationValueAttributeName = "InOperationValue";
            InOperationTimeAttributeName = "InOperationTime";
            WaitTimeForSendingAttributeName = "WaitTimeForSending";
            MinimumTimeBetweenTelegramsAttributeName = "MinimumTimeBetweenTelegrams";
            Default();
        }

        /// <summary>
        /// Writes one value per persist call in a fixed order and leaves Changed as it is.
        /// </summary>
        public static void Save(IEngineRuntimePersist persist)
        {
            persist.SaveEngineDelay(EngineDelay);
            persist.SaveUsePersistedData(UsePersistedData);
            persist.SaveInOperation(InOperationValue);
            persist.SaveInOperationTime(InOperationTime);
            persist.SaveWaitTimeForSending(WaitTimeForSending);
            persist.SaveMinimumTimeBetweenTelegrams(MinimumTimeBetweenTelegrams);
        }

        /// <summary>
        /// Assigns the fields directly, so loaded values differing from the current ones do not set
        /// Changed.
        /// </summary>
        public static void Load(IEngineRuntimePersist persist)
        {
            _engineDelay = persist.LoadEngineDelay();
            _usePersistedData = persist.LoadUsePersistedData();
            _inOperationTime = persist.LoadInOperationTime();
            _inOperationValue = persist.LoadInOperation();
            _waitTimeForSending = persist.LoadWaitTimeForSending();
            _minimumTimeBetweenTelegrams = persist.LoadMinimumTimeBetweenTelegrams();
        }

        /// <summary>
        /// Restores every field from Statics without touching Changed, so a reset is not reported
        /// as a change.
        /// </summary>
        public static void Default()
        {
            _engineDelay = Statics.DefaultEngineDelay;
            _usePersistedData = Statics.UsePersistedDataDefault;
            _inOperationValue = Statics.InOperationValueDefault;
            _inOperationTime = Statics.InOperationTimeDefault;
            _waitTimeForSending = Statics.WaitTimeForSendingDefault;
            _minimumTimeBetweenTelegrams = Statics.MinimumTimeBetweenTelegramsDefault;
        }

        #endregion Save/Load
    }
}
