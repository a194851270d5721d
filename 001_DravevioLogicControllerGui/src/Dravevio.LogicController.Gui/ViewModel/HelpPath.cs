/*
 * Supplies the user manual's path through an interface; the implementation only holds the path it
 * was given.
 */
namespace Dravevio.LogicController.Gui.ViewModel
{
    public interface IHelpPath
    {
        /// <summary>
        /// The user manual, or null
        /// </summary>
        string Path { get; }
    }

    public class HelpPath : IHelpPath
    {
        public HelpPath(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
