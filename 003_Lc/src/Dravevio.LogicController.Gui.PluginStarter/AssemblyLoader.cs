/*
 * Builds and caches a runtime copy of the GUI plugin assembly whose embedded resources are
 * replaced by translated ones, then creates types from it by name. LoadFor must run before
 * GetInstance. It fills the static s_guiAssembly in one of two ways: straight from disk when the
 * debugging environment flag is set, or by rewriting the assembly with Mono.Cecil and loading the
 * result from memory. Because the cache is static, the first successful load serves every later
 * instance and language.
 */
namespace Dravevio.LogicController.Gui.PluginStarter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text.RegularExpressions;

    using Knx.Ets.Sdk.Project;

    using Mono.Cecil;

    public class AssemblyLoader
    {
        private static Assembly s_guiAssembly = null;

        /// <summary>
        /// Full path with no file extension. It is reassigned on each LoadFor call and read by both
        /// load paths.
        /// </summary>
        private static string _pluginAssembly;

        private static readonly string s_baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public AssemblyLoader LoadFor(string language, Action<string> logMessage = null)
        {
            _pluginAssembly = Path.Combine(s_baseDir, "Dravevio.LogicController.Gui");

            // Runs before the null check, so with debugging enabled the file on disk is loaded as
            // it is and localization is skipped.
            LoadDebuggableVersionIfNeeded();

            if (s_guiAssembly == null)
            {
                s_guiAssembly = LoadLocalized(language, logMessage);
            }

            return this;
        }

        private static void LoadDebuggableVersionIfNeeded()
        {
            if (PluginDebugging && s_guiAssembly == null)
            {
                s_guiAssembly = Assembly.LoadFile(_pluginAssembly);
            }
        }

        private static bool PluginDebugging => LogicController.Environment.Get("ABAS_PLUGIN_DEBUGGING", false);

        public T GetInstance<T>(string type, params object[] constructorParams)
        {
            // Requires a prior LoadFor, since s_guiAssembly is null until then; an unknown type
            // name yields null here and Activator then throws.
            var localType = s_guiAssembly.GetType(type);
            return (T)Activator.CreateInstance(localType, constructorParams);
        }

        private static Assembly LoadLocalized(string language, Action<string> logMessage)
        {
            // The satellite file is expected in a subfolder named after the culture, for example
            // de-DE.
            var localizationRessource = Path.Combine(s_baseDir, language, "Dravevio.LogicController.Gui.resources");
            var assemblyResolver = new DefaultAssemblyResolver();
            assemblyResolver.AddSearchDirectory(s_baseDir);
            // When Cecil cannot resolve a reference from the base directory, falls back to an
            // already loaded assembly with the same simple name and reads its file; returning null
            // after logging lets the failure stand.
            assemblyResolver.ResolveFailure += (sender, reference) =>
                                 {
                                     var foundAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == reference.Name);
                                     if (foundAssembly == null)
                                     {
                                         logMessage?.Invoke($"Cannot find assembly '{reference}'");
                                     }

                                     return foundAssembly != null ? AssemblyDefinition.ReadAssembly(foundAssembly.Location) : null;
                                 };

            var assemblyDefinition = AssemblyDefinition.ReadAssembly(_pluginAssembly, new ReaderParameters(ReadingMode.Immediate) { AssemblyResolver = assemblyResolver });

            // Iterates a snapshot because the loop removes and adds resources on the same
            // collection.
            foreach (var resource in assemblyDefinition.MainModule.Resources.ToList())
            {
                // Strips the .resources suffix, so Foo.Strings.resources gives Foo.Strings, which
                // matches by substring the first satellite resource such as
                // Foo.Strings.de.resources.
                var lookupName = Regex.Match(resource.Name, @"^(?<Name>.*)\.resources").Groups["Name"].Value;

                var reader = new ResourceReader(((EmbeddedResource)resource).GetResourceStream());

                if (File.Exists(localizationRessource))
                {
                    var localizationDefinition = AssemblyDefinition.ReadAssembly(localizationRessource);

                    var localResource = localizationDefinition.MainModule.Resources.FirstOrDefault(r => r.Name.Contains(lookupName));
                    if (localResource == null)
                    {
                        logMessage?.Invoke($"No resource '{lookupName}' found for '{language}'. Use default resource.");
                        continue;
                    }

                    var localReader = new ResourceReader(((EmbeddedResource)localResource).GetResourceStream());

                    using (var stream = new MemoryStream())
                    {
                        using (var writer = new ResourceWriter(stream))
                        {
                            // Walks the default entries, so the result keeps every default key,
                            // uses translated values where keys match, and drops keys found only
                            // in the translation.
                            foreach (System.Collections.DictionaryEntry entry in reader)
                            {
                                var translation = FindTranslation(localReader, entry);
                                AddResource(writer, translation ?? entry);
                            }

                            // Nothing reaches the stream until Generate, so it must precede
                            // ToArray.
                            writer.Generate();

                            // Keeps the original name and attributes so lookups by resource name
                            // find the translated table.
                            var localizedResource = new EmbeddedResource(resource.Name, resource.Attributes, stream.ToArray());

                            assemblyDefinition.MainModule.Resources.Remove(resource);
                            assemblyDefinition.MainModule.Resources.Add(localizedResource);
                        }
                    }
                }
                else
                {
                    logMessage?.Invoke($"No resource found for '{language}'. Use default resource.");
                }
            }

            using (var stream = new MemoryStream())
            {
                // Serializes the rewritten module and loads it from bytes, so the runtime sees the
                // modified resources.
                assemblyDefinition.Write(stream);
                return Assembly.Load(stream.ToArray());
            }
        }

        /// <summary>
        /// Picks the ResourceWriter overload from the value's runtime type, with the object
        /// overload for anything else; keys are cast to string, so a non-string key throws
        /// InvalidCastException.
        /// </summary>
        private static void AddResource(ResourceWriter writer, System.Collections.DictionaryEntry entryToAdd)
        {
            if (entryToAdd.Value is string)
            {
                writer.AddResource((string)entryToAdd.Key, (string)entryToAdd.Value);
            }
            else if (entryToAdd.Value is byte[])
            {
                writer.AddResource((string)entryToAdd.Key, (byte[])entryToAdd.Value);
            }
            else if (entryToAdd.Value is Stream)
            {
                writer.AddResource((string)entryToAdd.Key, (Stream)entryToAdd.Value);
            }
            else
            {
                writer.AddResource((string)entryToAdd.Key, entryToAdd.Value);
            }
        }

        /// <summary>
        /// Linear scan for an entry whose key text equals the given key, returning the first match
        /// or null; it is called once per default entry, so the translation is rescanned each time.
        /// </summary>
        private static System.Collections.DictionaryEntry? FindTranslation(ResourceReader reader, System.Collections.DictionaryEntry entry)
        {
            foreach (System.Collections.DictionaryEntry currentTranslation in reader)
            {
                if (entry.Key.ToString() == currentTranslation.Key.ToString())
                {
                    return currentTranslation;
                }
            }

            return null;
        }
    }
}
