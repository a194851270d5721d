// Stands in for the ETS SDK's description of what a download loads into the device and how the device is reached.
namespace Knx.Ets.Sdk.Project
{
    using System;

    [Flags]
    public enum LoadDeviceOptions
    {
        Connection = 0x1,
        FullDownload = 0x2,
        LoadAllProperties = 0x4,

        // loads everything, the property values too
        LoadAllWithPropertyValue = Connection | FullDownload | LoadAllProperties | 0x8
    }

    public enum DeviceAccessType
    {
    }
}
