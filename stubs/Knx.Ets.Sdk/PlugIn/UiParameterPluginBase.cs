// Stands in for the ETS SDK's base of a parameter-dialog plug-in: ETS creates it for a device and asks it for its window.
namespace Knx.Ets.Sdk.PlugIn
{
    using System;
    using System.Windows;

    using Knx.Ets.Sdk.Network;
    using Knx.Ets.Sdk.Project;

    public abstract class UiParameterPluginBase : IDisposable
    {
        protected UiParameterPluginBase(Device device, object context)
        {
            Device = device;
            Logger = new Logger(GetType().Name);
        }

        public Device Device { get; private set; }

        public Logger Logger { get; private set; }

        public DeviceManagement CreateDeviceManagement(bool connect)
        {
            return new DeviceManagement(Device);
        }

        protected abstract Window CreatePluginWindow();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
