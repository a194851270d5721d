/*
 * Stands in for the download plugin that lives in the GUI assembly. Each constructor loads that
 * assembly for the current UI culture and creates the inner Download plugin by type name with the
 * same arguments. The two download operations are forwarded to it unchanged, and loader messages
 * go to Logger.Info.
 */
namespace Dravevio.LogicController.Gui.PluginStarter
{
    using System.Threading;

    using Knx.Ets.Sdk.Network;
    using Knx.Ets.Sdk.PlugIn;
    using Knx.Ets.Sdk.Product;
    using Knx.Ets.Sdk.Project;

    public class DownloadPluginProxy : SinglePassDownloadPluginBase
    {
        private readonly SinglePassDownloadPluginBase _plugin;

        private readonly AssemblyLoader _assembly = new AssemblyLoader();

        public DownloadPluginProxy(Device device, object context)
            : base(device, context)
        {
            // Device and context are passed on as constructor arguments, so the inner type needs a
            // matching constructor.
            _plugin = _assembly.LoadFor(Thread.CurrentThread.CurrentUICulture.Name, s => Logger.Info(s)).GetInstance<SinglePassDownloadPluginBase>("Dravevio.LogicController.Gui.Plugin.Download.Download", device, context);
        }

        public DownloadPluginProxy(ApplicationProgram applicationProgram, object context)
            : base(applicationProgram, context)
        {
            _plugin = _assembly.LoadFor(Thread.CurrentThread.CurrentUICulture.Name, s => Logger.Info(s)).GetInstance<SinglePassDownloadPluginBase>("Dravevio.LogicController.Gui.Plugin.Download.Download", applicationProgram, context);
        }

        public override DownloadProcedure GetPreDownloadProcedure(LoadDeviceOptions loadOptions, DeviceAccessType deviceAccessType)
        {
            return _plugin.GetPreDownloadProcedure(loadOptions, deviceAccessType);
        }

        public override DownloadProcedure CreateImage(LoadDeviceOptions loadOptions, DeviceAccessType deviceAccessType, ImageSegments preProcedureImages)
        {
            return _plugin.CreateImage(loadOptions, deviceAccessType, preProcedureImages);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the inner plugin before the base; the null-conditional call skips it when
            // no inner plugin exists.
            _plugin?.Dispose();
            base.Dispose(disposing);
        }
    }
}
