/*
 * Scans the editor's source tree and fails if any resource key the editor reads has no entry in
 * the matching .resx file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Dravevio.LogicController.Tests
{
    public class GuiResourcesTest
    {
        // The editor reads its texts and images through the Designer classes of Properties/ and through
        // "Class.Key" names (ElementDescriptor, LocalizableDisplayName, MetaInformation): each must be in the .resx.
        [Fact]
        public void EveryKeyTheEditorReadsIsInItsResx()
        {
            // Walks up from the test's output folder until a parent holds the editor project
            // folder.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "001_DravevioLogicControllerGui")))
                dir = dir.Parent;
            var src = Path.Combine(dir.FullName, "001_DravevioLogicControllerGui", "src");
            // Maps each .resx, by file name without extension, to the set of its data names.
            var resx = Directory.GetFiles(src, "*.resx", SearchOption.AllDirectories).ToDictionary(
                Path.GetFileNameWithoutExtension,
                f => new HashSet<string>(XDocument.Load(f).Root.Elements("data").Select(d => (string)d.Attribute("name"))));
            var designerKeys = new HashSet<string>();
            var missing = new List<string>();
            foreach (var file in Directory.GetFiles(src, "*.Designer.cs", SearchOption.AllDirectories))
            {
                var text = File.ReadAllText(file);
                // The Designer class name must match a .resx file name; a key is missing if that
                // .resx is absent or lacks the key.
                var cls = Regex.Match(text, @"(?:internal|public) class (\w+)").Groups[1].Value;
                foreach (Match m in Regex.Matches(text, @"ResourceManager\.Get(?:String|Object)\(""(\w+)"""))
                {
                    designerKeys.Add(cls + "." + m.Groups[1].Value);
                    if (!resx.ContainsKey(cls) || !resx[cls].Contains(m.Groups[1].Value))
                        missing.Add(cls + "." + m.Groups[1].Value);
                }
            }
            // Matches string literals whose first part is a .resx name, such as a "Class.Key"
            // name. Such a key counts only if some Designer class reads it, not merely if the
            // .resx has it.
            var lookup = new Regex("\"(" + string.Join("|", resx.Keys) + @")\.(\w+)""");
            foreach (var file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
            {
                // Whole-line comments are blanked first so commented-out lookups are not reported;
                // trailing comments stay.
                var code = Regex.Replace(File.ReadAllText(file), @"^\s*//.*$", "", RegexOptions.Multiline);
                missing.AddRange(lookup.Matches(code).Cast<Match>().Select(m => m.Groups[1].Value + "." + m.Groups[2].Value)
                                       .Where(key => !designerKeys.Contains(key)));
            }
            // Guards against a scan that found no Designer keys and would pass with nothing
            // checked.
            Assert.NotEmpty(designerKeys);
            Assert.Empty(missing);
        }
    }
}
