namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// A drawing on a worksheet that has no runtime element (label, line, rectangle).
    /// </summary>
    public interface IVisualLayoutElement : IVisualElement
    {
        /// <summary>
        /// Layout elements have no runtime part, so these values only affect drawing.
        /// </summary>
        double RotationAngle { get; set; }
        string Text { get; set; }
    }
}
