/*
 * Moves one end of an existing link by delegating to a LinkCreationDragger whose factory ignores
 * its argument and returns the given link. The end is picked once, in the constructor, from where
 * the mouse is relative to the link. If neither end is within reach, there is no inner handler:
 * members then do nothing, DragOver returns false, the effects are None, and AdornerContent is
 * null.
 */
using System.Windows;
using System.Windows.Input;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Messaging;

namespace Dravevio.LogicController.Gui.Controls
{
    // DND-Handler für das Verschieben von Links
    public class LinkDragger : IDragHandler
    {
        /// <summary>
        /// Null when the mouse was not within 10 units of either endpoint at construction.
        /// </summary>
        private readonly IDragHandler _handler;
            
        public LinkDragger(DiagramPanel container, IVisualLink link, IMessageBus messageBus)
        {
            // Welcher Endpunkt soll verschoben werden?
            var point = FindConnectionPoint(container.Canvas, link);
            if (point != null)
            {
                _handler = new LinkCreationDragger(container, point, messageBus, _ => link);
            }
        }

        private IVisualConnectionPoint FindConnectionPoint(System.Windows.Controls.Canvas canvas, IVisualLink link)
        {
            // The screen mouse position is converted into canvas coordinates so it can be compared
            // with the endpoint positions.
            var mousePosition = canvas.PointFromScreen(Behaviors.Mouse.Position);

            // InPoint is checked first, so when both ends are within 10 units it wins; with the
            // mouse 6 from InPoint and 4 from OutPoint, InPoint is moved.
            var sourceDist = link.InPoint.Position - mousePosition;
            if (sourceDist.Length <= 10)
            {
                return link.InPoint;
            }

            var targetDist = link.OutPoint.Position - mousePosition;
            if (targetDist.Length <= 10)
            {
                return link.OutPoint;
            }

            return null;
        }

        public void Start()
        {
            _handler?.Start();
        }
        public bool DragOver(IId itemAtPosition)
        {
            // Without an inner handler, dragging over anything is refused.
            return _handler != null && _handler.DragOver(itemAtPosition);
        }
        public void Drop(IId itemAtPosition)
        {
            _handler?.Drop(itemAtPosition);
        }
        public void DragLeave(IId itemAtPosition)
        {
            _handler?.DragLeave(itemAtPosition);
        }

        public FrameworkElement AdornerContent
        {
            get { return _handler?.AdornerContent; }
        }
 
        public DragDropEffects SuccessEffect
        {
            get { return _handler?.SuccessEffect ?? DragDropEffects.None; }
        }

        public DragDropEffects NoneEffect
        {
            get { return _handler?.NoneEffect ?? DragDropEffects.None; }
        }

        public void Stop()
        {
            _handler?.Stop();
        }
    }
}
