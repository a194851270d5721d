using System.Windows;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// What a drag on the diagram does with the item it started on; the Dragger hands it the item under the mouse
    /// </summary>
    public interface IDragHandler
    {
        void Start();

        bool DragOver(IId itemAtPosition);

        void Drop(IId itemAtPosition);

        void DragLeave(IId itemAtPosition);

        /// <summary>
        /// Drawn beside the mouse while dragging, or null
        /// </summary>
        FrameworkElement AdornerContent { get; }

        DragDropEffects SuccessEffect { get; }

        DragDropEffects NoneEffect { get; }

        void Stop();
    }
}
