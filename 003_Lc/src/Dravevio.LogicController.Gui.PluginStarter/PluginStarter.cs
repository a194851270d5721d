/*
 * Parameter-dialog plugin that waits to load the GUI assembly until the host asks for a window. It
 * then creates the LogicControllerPlugin with the device and stored context, and returns the
 * window built by that object's non-public CreatePluginWindow.
 */
namespace Dravevio.LogicController.Gui.PluginStarter
{
    using System.Reflection;
    using System.Threading;
    using System.Windows;

    using Knx.Ets.Sdk.PlugIn;
    using Knx.Ets.Sdk.Project;

    [UiPlugInInfoAttribute(UiPlugInCapabilities.ParameterDialogExtensions)]
    public class PluginStarter : UiParameterPluginBase
    {
        private readonly object _context;

        private System.IDisposable _plugin;

        private readonly AssemblyLoader _assembly = new AssemblyLoader();

        public PluginStarter(Device device, object context)
            : base(device, context)
        {
            _context = context;
        }

        protected override Window CreatePluginWindow()
        {
            _plugin = _assembly.LoadFor(Thread.CurrentThread.CurrentUICulture.Name, s => Logger.Info(s)).GetInstance<System.IDisposable>("Dravevio.LogicController.Gui.Plugin.LogicControllerPlugin", Device, _context);

            // Looked up as a non-public instance method with no parameters, invoked by reflection,
            // and its result cast to Window.
            var pluginWindowMethod = _plugin.GetType().GetMethod("CreatePluginWindow", BindingFlags.Instance | BindingFlags.NonPublic);
            return (Window)pluginWindowMethod.Invoke(_plugin, new object[0]);
        }

        protected override void Dispose(bool disposing)
        {
            // Null until a window has been created, so disposal happens only after that.
            if (_plugin != null)
            {
                _plugin.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
