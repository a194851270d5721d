// Stands in for ETS's connection to a device for reading and writing interface object properties.
// The device is not rebuilt: the property values are held in the device's memory.
namespace Knx.Ets.Sdk.Network
{
    using System;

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
            return _device.PropertyValues.TryGetValue(Key(objectIndex, propertyId, startIndex), out data) ? data : new byte[length];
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
