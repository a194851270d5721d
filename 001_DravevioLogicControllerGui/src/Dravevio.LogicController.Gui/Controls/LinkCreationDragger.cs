/*
 * Handles a drag that starts on a connection point. Start puts a line on the canvas from the
 * point, or from the out point of the link already on a dragged in point. DragOver moves the
 * line's end to the mouse and reports whether the item under it is a fitting point. Drop sends the
 * delete and create messages, and Stop takes the line off again. _movedLink is set once in Start
 * and decides both where the line starts and which kind of point counts as a target.
 */
using System;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Draws a link from a connection point to the point it is dropped on. Dragged from a linked in point, the link
    /// there is moved: it is deleted and its out point linked to the drop target.
    /// </summary>
    public class LinkCreationDragger : IDragHandler
    {
        private readonly DiagramPanel _panel;
        private readonly IVisualConnectionPoint _point;
        private readonly IMessageBus _messageBus;
        /// <summary>
        /// Resolves a link id to its visual link; it is called only in Start, for the link on the
        /// dragged in point.
        /// </summary>
        private readonly Func<Id, IVisualLink> _getLink;
        private readonly LinkLineDrawing _line = new LinkLineDrawing();
        /// <summary>
        /// Non-null only when the drag began on an in point that already has a link.
        /// </summary>
        private IVisualLink _movedLink;

        public LinkCreationDragger(DiagramPanel panel, IVisualConnectionPoint point, IMessageBus messageBus, Func<Id, IVisualLink> getLink)
        {
            _panel = panel;
            _point = point;
            _messageBus = messageBus;
            _getLink = getLink;
        }

        public void Start()
        {
            var inPoint = _point as IVisualInPoint;
            _movedLink = inPoint != null && inPoint.IsLinked ? _getLink(inPoint.LinkId) : null;
            // A moved link is drawn from its out point, the end that stays. Otherwise the line
            // starts at the dragged point itself, and the cast throws if that point is neither an
            // in nor an out.
            _line.From = _movedLink != null ? _movedLink.OutPoint.Position : inPoint != null ? inPoint.Position : ((IVisualOutPoint)_point).Position;
            // The line has zero length until the first DragOver.
            _line.To = _line.From;
            _panel.Canvas.Drawings.Add(_line);
        }

        public bool DragOver(IId itemAtPosition)
        {
            // The mouse position is in screen coordinates and is turned into canvas coordinates,
            // the same space as the points' Position.
            _line.To = _panel.Canvas.PointFromScreen(Behaviors.Mouse.Position);
            // The canvas draws the line itself, so it has to be told to redraw.
            _panel.Canvas.InvalidateVisual();
            return Target(itemAtPosition) != null;
        }

        public void Drop(IId itemAtPosition)
        {
            var target = Target(itemAtPosition);
            if (target == null)
            {
                return;
            }

            if (_movedLink != null)
            {
                // Delete goes before create, so the in point is free when the old out point is
                // linked to the target. Example: out A is linked to in B, and the drag from B ends
                // on in C; link A–B goes and A–C is made.
                _messageBus.Send(new DeleteLinkMessage(_movedLink.Id));
                _messageBus.Send(new CreateLinkMessage(_movedLink.OutPoint, target));
            }
            else
            {
                _messageBus.Send(new CreateLinkMessage(_point, target));
            }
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
            get { return DragDropEffects.Link; }
        }

        public DragDropEffects NoneEffect
        {
            get { return DragDropEffects.None; }
        }

        public void Stop()
        {
            // Without the redraw the last line would stay on screen.
            _panel.Canvas.Drawings.Remove(_line);
            _panel.Canvas.InvalidateVisual();
        }

        /// <summary>
        /// The point a link may go to: an in point for an out point and the other way round
        /// </summary>
        private IVisualConnectionPoint Target(IId itemAtPosition)
        {
            var target = itemAtPosition as IVisualConnectionPoint;
            var fromOut = _movedLink != null || _point is IVisualOutPoint;
            // fromOut means the fixed end is an out point, so the target must be an in point, and
            // the other way round. The dragged point itself is refused. Example: a drag from an
            // out point onto another out point gives null, so DragOver answers false and Drop does
            // nothing.
            return target != null && target != _point && (target is IVisualInPoint) == fromOut ? target : null;
        }
    }
}
