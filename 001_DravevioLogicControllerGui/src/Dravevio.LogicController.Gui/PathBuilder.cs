/*
 * Builds paths under the user's local application data folder without mutation: each In returns a
 * new builder with one more segment, and Make returns the combined string.
 */
using System.IO;

namespace Dravevio.LogicController.Gui
{
    /// <summary>
    /// Builds the paths of the files the editor keeps for the user, e.g. PathBuilder.InLocalAppData().In("CFB").Make()
    /// </summary>
    public class PathBuilder
    {
        private const string EditorSettingsFileName = "EditorSettings.xml";
        private readonly string _path;

        private PathBuilder(string path)
        {
            _path = path;
        }

        public static PathBuilder InLocalAppData()
        {
            return new PathBuilder(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Dravevio", "LogicController"));
        }

        public PathBuilder In(string folder)
        {
            return new PathBuilder(Path.Combine(_path, folder));
        }

        public string Make()
        {
            return _path;
        }

        public static string MakeEditorSettingsPath()
        {
            // The file name is appended as the last segment, giving a file path such as
            // LocalAppData\Dravevio\LogicController\EditorSettings.xml; Path.Combine creates
            // nothing on disk.
            return InLocalAppData().In(EditorSettingsFileName).Make();
        }
    }
}
