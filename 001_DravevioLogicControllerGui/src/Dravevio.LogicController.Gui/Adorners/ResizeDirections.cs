namespace Dravevio.LogicController.Gui.Adorners
{
    /// <summary>
    /// The sizes of an element the user may drag
    /// </summary>
    [System.Flags]
    public enum ResizeDirections
    {
        None = 0,
        Horizontal = 1 << 0,
        Vertical = 1 << 1,
        All = Horizontal | Vertical
    }
}
