// Stands in for the ETS SDK's base of a download plug-in: ETS asks it for the pre-download procedure and the download image.
namespace Knx.Ets.Sdk.PlugIn
{
    using System;

    using Knx.Ets.Sdk.Network;
    using Knx.Ets.Sdk.Product;
    using Knx.Ets.Sdk.Project;

    public abstract class SinglePassDownloadPluginBase : IDisposable
    {
        protected SinglePassDownloadPluginBase(Device device, object context)
            : this(device.ApplicationProgram, context)
        {
            Device = device;
        }

        protected SinglePassDownloadPluginBase(ApplicationProgram applicationProgram, object context)
        {
            ApplicationProgram = applicationProgram;
            Logger = new Logger(GetType().Name);
        }

        public Device Device { get; private set; }

        public ApplicationProgram ApplicationProgram { get; private set; }

        public Logger Logger { get; private set; }

        public abstract DownloadProcedure GetPreDownloadProcedure(LoadDeviceOptions loadOptions, DeviceAccessType deviceAccessType);

        public abstract DownloadProcedure CreateImage(LoadDeviceOptions loadOptions, DeviceAccessType deviceAccessType, ImageSegments preProcedureImages);

        /// <summary>
        /// The image ETS would load without a plug-in: the load procedure of the application program.
        /// </summary>
        protected DownloadProcedure CreateStandardImage(DeviceAccessType deviceAccessType, LoadDeviceOptions loadOptions)
        {
            var procedure = new DownloadProcedure(ApplicationProgram);
            foreach (var loadControl in ApplicationProgram.LoadProcedure)
            {
                procedure.LoadControls.Add(loadControl);
            }

            return procedure;
        }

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
