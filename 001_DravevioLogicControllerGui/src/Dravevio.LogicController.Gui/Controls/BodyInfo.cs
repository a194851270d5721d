using System.Windows;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// The measured texts of an element's body
    /// </summary>
    public class BodyInfo
    {
        public Size TextSize { get; set; }

        public Size SubTextSize { get; set; }

        public Rect TextBounds { get; set; }
    }
}
