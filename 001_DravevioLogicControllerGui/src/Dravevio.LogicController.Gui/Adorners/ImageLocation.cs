namespace Dravevio.LogicController.Gui.Adorners
{
    /// <summary>
    /// Where a dragged image is drawn: beside the mouse pointer or centered on it.
    /// </summary>
    public enum ImageLocation
    {
        Offset,
        Centered
    }
}
