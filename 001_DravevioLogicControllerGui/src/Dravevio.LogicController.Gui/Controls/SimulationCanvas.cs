/*
 * Canvas that counts as hit and shows its tooltip only where one of the bounds listed in Points
 * lies. Everywhere else it lets input pass through.
 */
namespace Dravevio.LogicController.Gui.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Dravevio.LogicController.Gui.Elements;

    public class SimulationCanvas : Canvas
    {
        private ControlEventGuard _events;

        public SimulationCanvas()
        {
            // The tooltip is created in the Loaded handler, which looks up its style through
            // StylesDictionary.
            this._events = new ControlEventGuard(this)
                .WithLoaded(this.OnLoadeded, initialActive: true)
                .Run();
        }

        private void OnLoadeded()
        {
            this.ToolTip = new ElementTextToolTip
            {
                Style = StylesDictionary.Get<Style>(this, "Tooltip.Style")
            };
        }

        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // Marking the event handled cancels the tooltip when the mouse is over no connection
            // point.
            if (this.GetPointFromPosition(Behaviors.Mouse.Position) == null)
            {
                e.Handled = true;
                return;
            }
            base.OnToolTipOpening(e);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Returning null makes WPF treat empty areas as not hit, so mouse input goes to
            // elements below. A null Points list means nothing is hit.
            if (this.Points != null && this.Points.Any(info => info.Bounds.Contains(hitTestParameters.HitPoint)))
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }
            else
            {
                return null;
            }
        }

        public IVisualConnectionPoint GetPointFromPosition(System.Windows.Point position)
        {
            // PointFromScreen turns the screen position into canvas coordinates to match Bounds.
            // Where bounds overlap, the first listed point wins. This method expects Points to be
            // set.
            var pos = PointFromScreen(position);
            var info = this.Points.FirstOrDefault(point => point.Bounds.Contains(pos));
            if (info == null)
            {
                return null;
            }

            return info.Point;
        }

        public List<SimulationPointInfo> Points { get; set; }
    }
}
