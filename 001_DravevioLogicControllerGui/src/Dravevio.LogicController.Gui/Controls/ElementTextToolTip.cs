using System.Windows;
using System.Windows.Controls;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Names what the mouse points at on an element control or the simulation canvas: a connection point or the element
    /// </summary>
    public class ElementTextToolTip : ToolTip
    {
        protected override void OnOpened(RoutedEventArgs e)
        {
            var position = Behaviors.Mouse.Position;
            var elementControl = PlacementTarget as ElementControl;
            var simulationCanvas = PlacementTarget as SimulationCanvas;
            object model = elementControl != null ? (object)elementControl.GetModelFromPoint(position)
                : simulationCanvas != null ? simulationCanvas.GetPointFromPosition(position)
                : null;

            var point = model as IVisualConnectionPoint;
            var element = model as IVisualRuntimeElement;
            Content = point != null ? point.Name
                : element != null ? (string.IsNullOrEmpty(element.Remark) ? element.Name : element.Name + "\n" + element.Remark)
                : null;
            base.OnOpened(e);
        }
    }
}
