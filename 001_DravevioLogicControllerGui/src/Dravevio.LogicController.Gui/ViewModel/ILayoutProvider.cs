namespace Dravevio.LogicController.Gui.ViewModel
{
    /// <summary>
    /// Where the editor's layout is kept: loaded from and saved to, exported to a file and imported into it from one.
    /// </summary>
    public interface ILayoutProvider
    {
        Layout Load();

        void Save(Layout layout);

        void Export(Layout layout);

        Layout ImportInto(Layout layout);
    }
}
