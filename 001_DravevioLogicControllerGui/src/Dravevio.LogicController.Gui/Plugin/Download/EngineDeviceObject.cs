/*
 * Holds the fixed addressing data for the logic engine's interface object on the device: its
 * object type, index and address space, plus the property descriptors that RemoteDeviceManager
 * passes to ReadProperty and WriteProperty.
 */
using Dravevio.LogicController.Gui.Plugin.Download;
using Dravevio.LogicController.Pipes;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    public static class EngineDeviceObject
    {
        public static readonly ushort ObjectType = Statics.EngineObjectType;
        public static readonly byte ObjectIndex = 1;
        /// <summary>
        /// Device management calls use this index rather than ObjectIndex; with ObjectIndex 1 it
        /// evaluates to 7.
        /// </summary>
        public static readonly byte RealObjectIndex = (byte) ( ObjectIndex + 6 );
        public static readonly ResourceAddressSpace AddressSpace = ResourceAddressSpace.KnxDeviceAddressSpace_0x4; 

        // ReSharper disable InconsistentNaming
        public static readonly PropInfo PropertyCycleTime        = new PropInfo { Id = (byte)EngineProperty.CycleTime, Type = PropType.Pt_Time1Ms };
        public static readonly PropInfo PropertyEngineVersion    = new PropInfo { Id = (byte)EngineProperty.EngineVersion, Type = PropType.Pt_VariantUnsigned3Byte };
        /// <summary>
        /// Described as an array of 16 one-byte elements, unlike the scalar properties around it.
        /// </summary>
        public static readonly PropInfo PropertyWiringHash       = new PropInfo { Id = (byte)EngineProperty.WiringHash, Type = PropType.Pt_VariantUnsigned1Byte, IsArray = true, ArraySize = 16 };
        /// <summary>
        /// RemoteDeviceManager reads and writes this switch inversely: raw 0 means running and raw
        /// 1 means stopped.
        /// </summary>
        public static readonly PropInfo PropertyCalculationState = new PropInfo { Id = (byte)EngineProperty.CalculationState, Type = PropType.Pt_Switch };
        public static readonly PropInfo PropertyUsePersistedData = new PropInfo { Id = (byte)EngineProperty.UsePersistedData, Type = PropType.Pt_Switch };
        /// <summary>
        /// From here on the ids are literal numbers instead of EngineProperty members.
        /// </summary>
        public static readonly PropInfo PropertyNtpServerUrl     = new PropInfo { Id = 0x38, Type = PropType.Pt_String, IsArray = true, ArraySize = 50 };
        public static readonly PropInfo PropertyNtpInterval      = new PropInfo { Id = 0x39, Type = PropType.Pt_Time1Ms };
        public static readonly PropInfo PropertyTimeZone         = new PropInfo { Id = 0x3A, Type = PropType.Pt_Time1Ms };
        // ReSharper restore InconsistentNaming
    }
}
