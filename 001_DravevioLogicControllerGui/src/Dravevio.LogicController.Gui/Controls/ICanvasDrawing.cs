using System.Windows.Media;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// A figure the ElementDrawingCanvas draws beneath its elements, e.g. the line of a link being drawn
    /// </summary>
    public interface ICanvasDrawing
    {
        void Draw(DrawingContext dc);
    }
}
