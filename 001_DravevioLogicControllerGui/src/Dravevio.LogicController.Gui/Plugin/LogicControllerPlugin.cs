/*
 * Acts as the ETS UI plugin for an unconfigured device. CreatePluginWindow boots the dependency
 * container through the nested PluginBootstrapper, loads the engine runtime, and returns the main
 * window. The window title follows the undo manager's modified state. SaveSettings and Dispose
 * depend on _bootstrapper, which exists only after CreatePluginWindow has run, so Dispose checks
 * it for null. On disposal, the plugin saves the runtime, the composite function blocks and the
 * editor settings, then detaches from the undo manager.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using Dravevio.LogicController.Engine;
using Dravevio.LogicController.Gui.CFB;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Plugin.Download;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;
using Dravevio.LogicController.ValueConverter;
using Knx.Ets.Sdk;
using Knx.Ets.Sdk.Network;
using Knx.Ets.Sdk.PlugIn;
using Knx.Ets.Sdk.Project;

namespace Dravevio.LogicController.Gui.Plugin
{
    [UiPlugInInfo(UiPlugInCapabilities.UnconfiguredDevice)]
    public class LogicControllerPlugin : UiParameterPluginBase
    {
        private Bootstrapper _bootstrapper;
        private IUndoManager _undoManager;
        private Window _pluginWindow;

        public LogicControllerPlugin(Device device, object context)
            : base(device, context)
        {
        }

        protected override Window CreatePluginWindow()
        {
            // BootIt runs the registrations in AddAddtionalRegistrations, so _undoManager and
            // MainWindow can only be resolved after this line.
            _bootstrapper = new PluginBootstrapper(this, Logger).BootIt();
            _undoManager = _bootstrapper.Injector.Resolve<IUndoManager>();
            _undoManager.PropertyChanged += UndoManagerOnPropertyChanged;
            // The runtime is loaded before the window is returned, so the editor starts from the
            // device's stored state.
            EngineRuntime.Load(_bootstrapper.Injector.Resolve<IEngineRuntimePersist>());
            _pluginWindow = _bootstrapper.MainWindow;
            _pluginWindow.Title = Device.ToString();
            return _pluginWindow;
        }

        private void UndoManagerOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Appends an asterisk while there are unsaved changes, for example "Device *". When
            // unmodified, the title keeps a trailing space.
            _pluginWindow.Title = $"{Device} {(_undoManager.IsModified ? "*" : string.Empty)}";
        }

        public void SaveSettings()
        {
            // Writes only when the runtime reports changes; after a save, the device's
            // ParametersLoaded flag is reset.
            if (EngineRuntime.Changed)
            {
                EngineRuntime.Save(_bootstrapper.Injector.Resolve<IEngineRuntimePersist>());
                Device.ParametersLoaded = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Skips all saving when no window was ever created, because nothing was booted.
            if (_bootstrapper != null)
            {
                SaveSettings();
                _bootstrapper.Injector.Resolve<CompositeFunctionBlocks>().Save();
                // Unsubscribes so that no title update reaches a window that is being disposed.
                _undoManager.PropertyChanged -= UndoManagerOnPropertyChanged;
                // Writes the editor settings to the path from PathBuilder through a stream from
                // SmartOpenWrite.
                SettingsLoader.Save(new FileInfo(PathBuilder.MakeEditorSettingsPath()).SmartOpenWrite(), _bootstrapper.Injector.Resolve<EditorSettings>(), false);
            }
            base.Dispose(disposing);
        }

        #region Helper Classes

        /// <summary>
        /// Adds plugin-specific services to the shared Bootstrapper: the ETS logger, the device,
        /// and providers for layout, communication objects, datapoints and remote device access.
        /// </summary>
        private class PluginBootstrapper : Bootstrapper
        {
            private readonly UiParameterPluginBase _plugin;
            private readonly Logger _logger;

            public PluginBootstrapper(UiParameterPluginBase plugin, Logger logger)
            {
                _plugin = plugin;
                _logger = logger;
            }

            protected override void AddAddtionalRegistrations()
            {
                Injector.Register<LogicControllerPluginWindow>();
                Injector.Register<ILogger>(new EtsLogger(_logger));
                Injector.Register(_plugin.Device);
                Injector.Register<ILayoutProvider, DeviceLayoutProvider>();
                Injector.Register<IComObjectSourceProvider>(new ComObjectSourceProvider(_plugin.Device));
                Injector.Register<IWebComObjectSourceProvider, WebComObjectSourceProvider>();
                Injector.Register<IDatapointProvider>(new DatapointTypeProvider(_plugin.Device.Root.KnxMasterData));
                
            // Passes factories rather than values, so device management and the device are
            // obtained each time the manager asks for them.
            Injector.Register<IRemoteDeviceManager>(new RemoteDeviceManager(() => _plugin.CreateDeviceManagement(true), () => _plugin.Device, new KnxValueConverterFactory()));
                // Resolves the ILogger registered above, so this line must stay after that
                // registration.
                Injector.Register<IEngineRuntimePersist>(new PluginEngineRuntimePersist(_plugin.Device, Injector.Resolve<ILogger>()));
            }

            public override Window MainWindow => Injector.Resolve<LogicControllerPluginWindow>();
        }

        #endregion
    }
}
