/*
 * Persists EditorSettings as XML with an EditorSettings root that holds Grid, MainToolbarSettings
 * and SimulationToolbarSettings elements, each storing values as attributes. Load and Save are the
 * public entry points. A null stream makes Load return defaults and makes Save do nothing.
 * leaveOpen decides whether the work runs directly or inside Using.Do. Loading swallows every
 * failure, so a bad file still yields a usable settings object.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui
{
    public class SettingsLoader
    {
        /// <summary>
        /// SaveSettings and LoadSettings share these names. Renaming one would stop existing files
        /// from loading those values, which would silently fall back to defaults.
        /// </summary>
        private static class Names
        {
            public const string RootElementName = "EditorSettings";
            public const string GridElementName = "Grid";
            public const string EnabledAttributeName = "Enabled";
            public const string CurrentZoomAttributeName = "CurrentZoom";
            public const string MainToolbarSettingsName = "MainToolbarSettings";
            public const string SimulationToolbarSettingsName = "SimulationToolbarSettings";
            public const string BandAttributeName = "Band";
            public const string BandIndexAttributeName = "BandIndex";
        }

        public static EditorSettings Load(Stream stream, bool leaveOpen = false)
        {
            var settings = new EditorSettings();
            // Without a stream the caller gets pure defaults: default zoom, grid off, toolbars at
            // band 0.
            if (stream == null) return settings;

            if (leaveOpen)
                LoadSettings(stream, settings);
            else
                Using.Do(stream, () => LoadSettings(stream, settings));

            return settings;
        }

        public static void Save(Stream stream, EditorSettings settings, bool leaveOpen = false)
        {
            // Nothing is written for a null stream.
            if (stream == null) return;

            if (leaveOpen)
                SaveSettings(stream, settings);
            else
                Using.Do(stream, () => SaveSettings(stream, settings));
        }

        private static void SaveSettings(Stream stream, EditorSettings settings)
        {
            var root = new XElement(Names.RootElementName);

            // Null settings still produce a document, but with an empty root element.
            if (settings != null)
            {
                root.Add(
                    new XElement(Names.GridElementName,
                        new XAttribute(Names.EnabledAttributeName, settings.GridEnabled.AsXmlString()),
                        new XAttribute(Names.CurrentZoomAttributeName, settings.CurrentZoom.AsXmlString())
                    )
                );
                root.Add(
                    new XElement(Names.MainToolbarSettingsName,
                        new XAttribute(Names.BandAttributeName, settings.MainToolbarSettings.Band.AsXmlString()),
                        new XAttribute(Names.BandIndexAttributeName, settings.MainToolbarSettings.BandIndex.AsXmlString())
                    )
                );
                root.Add(
                    new XElement(Names.SimulationToolbarSettingsName,
                        new XAttribute(Names.BandAttributeName, settings.SimulationToolbarSettings.Band.AsXmlString()),
                        new XAttribute(Names.BandIndexAttributeName, settings.SimulationToolbarSettings.BandIndex.AsXmlString())
                    )
                );
            }
            root.Save(stream);
        }

        /// <summary>
        /// A missing section is replaced by an element with no attributes. Each reader then runs
        /// normally and takes its default instead of dereferencing null.
        /// </summary>
        private static T FromElement<T>(XElement element, System.Func<XElement, T> action)
        {
            element = element ?? new XElement("empty");
            return action.Invoke(element);
        }

        private static void LoadSettings(Stream stream, EditorSettings settings)
        {
            try
            {
                // Any failure from here on is swallowed by the empty catch, such as malformed XML
                // or a stored zoom outside ZoomInfo's range. Values assigned before the failure
                // stay; the rest keep their defaults. For example, a bad zoom leaves GridEnabled
                // loaded but both toolbars unchanged.
                var root = XElement.Load(stream);
                // Descendants searches the whole tree, so the first Grid element found anywhere is
                // used.
                var gridElement = root.Descendants(Names.GridElementName).FirstOrDefault();
                settings.GridEnabled = FromElement(gridElement, e => e.ValueWithDefault(Names.EnabledAttributeName, false));
                settings.CurrentZoom = FromElement(gridElement, e => e.ValueWithDefault(Names.CurrentZoomAttributeName, ZoomInfo.DefaultZoom));

                var maintenanceToolbar = root.Descendants(Names.MainToolbarSettingsName).FirstOrDefault();
                // Replaces the toolbar object outright, with band and index defaulting to 0 when
                // absent.
                settings.MainToolbarSettings = new ToolbarSettings
                                                   {
                                                       Band = FromElement(maintenanceToolbar, e => e.ValueWithDefault(Names.BandAttributeName, 0)), 
                                                       BandIndex = FromElement(maintenanceToolbar, e => e.ValueWithDefault(Names.BandIndexAttributeName, 0))
                                                   };
                var simulationToolbar = root.Descendants(Names.SimulationToolbarSettingsName).FirstOrDefault();
                // Unlike the main toolbar, the simulation toolbar's BandIndex defaults to 1 when
                // absent.
                settings.SimulationToolbarSettings = new ToolbarSettings
                                                   {
                                                       Band = FromElement(simulationToolbar, e => e.ValueWithDefault(Names.BandAttributeName, 0)), 
                                                       BandIndex = FromElement(simulationToolbar, e => e.ValueWithDefault(Names.BandIndexAttributeName, 1))
                                                   };
            }
            catch
            {
            }
        }
    }
}
