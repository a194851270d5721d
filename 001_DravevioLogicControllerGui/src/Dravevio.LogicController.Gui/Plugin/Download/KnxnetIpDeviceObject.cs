/*
 * Holds the addressing data for the KNXnet/IP interface object, from which RemoteDeviceManager
 * reads the device's IP address.
 */
using Dravevio.LogicController.Gui.Plugin.Download;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    public static class KnxnetIpDeviceObject
    {
        public static readonly ushort ObjectType = 0x0011;
        public static readonly byte ObjectIndex = 0;
        /// <summary>
        /// With ObjectIndex 0 this evaluates to 6, the index GetIpAddress reads from.
        /// </summary>
        public static readonly byte RealObjectIndex = (byte) ( ObjectIndex + 6 );
        public static readonly ResourceAddressSpace AddressSpace = ResourceAddressSpace.KnxDeviceAddressSpace_0x3; 

        public static readonly PropInfo PropertyIpAddress = new PropInfo { Id = 57, Type = PropType.Pt_IPAddress };
    }
}
