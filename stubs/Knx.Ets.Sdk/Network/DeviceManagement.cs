// Stands in for ETS's connection to a device for reading and writing interface object properties.
// The device is not rebuilt: the property values are held in the device's memory; an IP address not yet written is the setting's.
namespace Knx.Ets.Sdk.Network
{
    using System;
    using System.Net;

    using Knx.Ets.Common.Types.Enumerations;
    using Knx.Ets.Sdk.Project;

    public class DeviceManagement : IDisposable
    {
        private readonly Device _device;

        public DeviceManagement(Device device)
        {
            _device = device;
        }

        public byte[] ReadProperty(byte objectIndex, byte propertyId, PropType propType, int startIndex, int elements, uint length)
        {
            byte[] data;
            if (_device.PropertyValues.TryGetValue(Key(objectIndex, propertyId, startIndex), out data))
            {
                return data;
            }

            // the device's IP address: the setting ETS_DEVICE_IP_ADDRESS, else this machine
            IPAddress address;
            return propType == PropType.Pt_IPAddress
                ? (IPAddress.TryParse(Environment.GetEnvironmentVariable("ETS_DEVICE_IP_ADDRESS"), out address) ? address : IPAddress.Loopback).GetAddressBytes()
                : new byte[length];
        }

        public void WriteProperty(byte objectIndex, byte propertyId, PropType propType, int startIndex, int elements, byte[] data, object offLineData, WriteOptions writeOptions)
        {
            _device.PropertyValues[Key(objectIndex, propertyId, startIndex)] = data;
        }

        public void Disconnect()
        {
        }

        public void Dispose()
        {
        }

        private static int Key(byte objectIndex, byte propertyId, int startIndex)
        {
            return (objectIndex << 24) | (propertyId << 16) | startIndex;
        }
    }
}
