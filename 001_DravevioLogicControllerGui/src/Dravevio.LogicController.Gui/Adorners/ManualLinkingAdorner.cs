/*
 * Puts drag handles on a link so the user can move the middle segment of its route by hand. On
 * creation it subscribes to the link's reroute notifications and builds thumbs from
 * DragableLineBuilder; it unsubscribes when unloaded. Each thumb reports a finished drag with its
 * start and end points, which are turned into a RepositionLinkSnapPointCommand through the command
 * creator and executed. Update rebuilds the thumbs only when the route point count changes, then
 * repositions every thumb.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dravevio.LogicController.Gui.Adorners
{
    using System.Linq;

    using Dravevio.LogicController.Extensions;
    using Dravevio.LogicController.Properties;
    using Dravevio.LogicController.Gui.Commands;
    using Dravevio.LogicController.Gui.Controls;
    using Dravevio.LogicController.Gui.UndoRedo;

    public class ManualLinkingAdorner : Adorner
    {
        private readonly Link _adornedLink;
        private readonly VisualCollection _visualChildren;
        private readonly ICommandCreator _commandCreator;

        /// <summary>
        /// Holds the route point count the thumbs were built for; starting at zero makes the first
        /// Refresh build them whenever the link has any route points.
        /// </summary>
        private int _routePoints;
        private ControlEventGuard _events;

        public ManualLinkingAdorner([NotNull]Link adornedLink, ICommandCreator commandCreator)
            : base(adornedLink)
        {
            this._adornedLink = adornedLink;
            this._commandCreator = commandCreator;
            _visualChildren = new VisualCollection(this);

            adornedLink.AdviseReRoute(this.Update);
            this.Refresh();

            // The Unloaded handler removes the reroute subscription so that the link stops calling
            // Update on this adorner.
            this._events = new ControlEventGuard(this).WithUnloaded(
                    () => adornedLink.UnadviseReRoute(this.Update),
                    true)
                .Run();
        }

        private void Refresh()
        {
            // Thumbs are rebuilt only when the count changes; a route that keeps the same number
            // of points keeps its thumbs, and they are only moved.
            if (this.Model.RoutePoints != null && this._routePoints != this.Model.RoutePoints.Count)
            {
                this._routePoints = this.Model.RoutePoints.Count;
                this._visualChildren.Clear();
                var dragablePoints = DragableLineBuilder.Build(this.Model);
                dragablePoints.Foreach(point => this._visualChildren.Add(this.CreateThumb(point)));
            }
        }

        private Link Model => (Link)AdornedElement;

        private ManualLinkingThumb CreateThumb(DragableLinePoint point)
        {
            return new ManualLinkingThumb(point,
                                          this._adornedLink,
                                          (start, end) => this.OnMoveLinkingThumbCompleted(start, end, point),
                                          this.Update);
        }

        private void OnMoveLinkingThumbCompleted(Point start, Point end, DragableLinePoint dragableLinePoint)
        {
            // The command receives the point's position from drag start and drag end, plus the
            // dragged point itself.
            var command = this._commandCreator.Create<RepositionLinkSnapPointCommand, Point, Point, DragableLinePoint>(start, end, dragableLinePoint);
            command.CanExecute();
            command.Execute();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Every exception from positioning thumbs during arrange is swallowed, so layout still
            // completes and the thumbs stay where they were.
            try
            {
                this._visualChildren.OfType<ManualLinkingThumb>().Foreach(thumb => thumb.UpdatePosition());
            }
            catch { }

            return base.ArrangeOverride(finalSize);
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        protected override int VisualChildrenCount => this._visualChildren.Count;

        public void Update()
        {
            this.Refresh();
            this._visualChildren.OfType<ManualLinkingThumb>().Foreach(thumb => thumb.UpdatePosition());
        }
    }
}
