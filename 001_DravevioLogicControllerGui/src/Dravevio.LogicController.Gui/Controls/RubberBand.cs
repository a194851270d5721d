using System.Windows;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// A drag on the empty canvas: no drag and drop, the RubberBandBehavior of the panel selects what the band touches
    /// </summary>
    public class RubberBand : IDragHandler
    {
        public RubberBand(DiagramPanel panel)
        {
        }

        public void Start()
        {
        }

        public bool DragOver(IId itemAtPosition)
        {
            return false;
        }

        public void Drop(IId itemAtPosition)
        {
        }

        public void DragLeave(IId itemAtPosition)
        {
        }

        public FrameworkElement AdornerContent
        {
            get { return null; }
        }

        public DragDropEffects SuccessEffect
        {
            get { return DragDropEffects.None; }
        }

        public DragDropEffects NoneEffect
        {
            get { return DragDropEffects.None; }
        }

        public void Stop()
        {
        }
    }
}
