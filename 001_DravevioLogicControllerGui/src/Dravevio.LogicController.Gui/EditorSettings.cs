/*
 * Holds the editor's preferences as change-notifying properties: zoom level, grid visibility and
 * the band placement of the main and simulation toolbars. SettingsLoader reads these from XML and
 * writes them back.
 */
namespace Dravevio.LogicController.Gui
{
    using ViewModel;
    public class EditorSettings : NotificationObject
    {
        private int _currentZoom = ZoomInfo.DefaultZoom;
        public int CurrentZoom
        {
            get { return _currentZoom; }
            set
            {
                // An out-of-range zoom throws instead of being clamped. The message is filled with
                // the minimum and maximum from ZoomInfo, so callers must check the range
                // themselves.
                if (ZoomInfo.ValueInRange(value))
                    Set(_currentZoom, value, zoom => { _currentZoom = zoom; });
                else
                    throw new System.Exception(string.Format(Properties.ErrorText.ZoomOutOfRange, ZoomInfo.MinimumZoom, ZoomInfo.MaximumZoom));
            }
        }

        private bool _gridEnabled;
        public bool GridEnabled
        {
            get { return _gridEnabled; }
            set { Set(_gridEnabled, value, enabled => _gridEnabled = enabled); }
        }

        private ToolbarSettings _mainToolbarSettings;
        public ToolbarSettings MainToolbarSettings
        {
            // The getter never returns null. A missing or null-assigned value is replaced on first
            // read by a new ToolbarSettings with Band 0 and BandIndex 0.
            get { return _mainToolbarSettings ?? (_mainToolbarSettings = new ToolbarSettings()); }
            set { Set(_mainToolbarSettings, value, settings => _mainToolbarSettings = settings); }
        }

        private ToolbarSettings _simulationToolbarSettings;
        public ToolbarSettings SimulationToolbarSettings
        {
            get { return _simulationToolbarSettings ?? (_simulationToolbarSettings = new ToolbarSettings()); }
            set { Set(_simulationToolbarSettings, value, settings => _simulationToolbarSettings = settings); }
        }
    }

    /// <summary>
    /// A plain holder with no change notification. Editing Band on an instance raises nothing; only
    /// assigning a whole new instance goes through EditorSettings' Set.
    /// </summary>
    public class ToolbarSettings
    {
        public int Band { get; set; }
        public int BandIndex { get; set; }
    }
}
