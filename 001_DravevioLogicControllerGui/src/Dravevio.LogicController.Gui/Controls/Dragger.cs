/*
 * Turns a left-button press plus a movement past the system drag distance into a WPF drag and drop
 * on the DiagramPanel. PreviewLeftButtonDown records what was pressed and MouseMove starts the
 * drag. The first registered handler factory whose type matches the pressed item creates the
 * IDragHandler, and the panel's DragOver, Drop and DragLeave events are forwarded to it with the
 * item under the mouse. The handler's AdornerContent follows the mouse in a DragDropAdorner until
 * DoDragDrop returns, after which the handler is stopped and released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Adorners;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Starts a drag and drop on the diagram when the left button moves what it was pressed on: the handler registered
    /// for that item's type (element, connection point, link or the empty canvas) does the work
    /// </summary>
    public class Dragger
    {
        private readonly DiagramPanel _panel;
        /// <summary>
        /// Kept in registration order: the first entry whose type matches the item wins, so more
        /// specific types must be registered before their base types.
        /// </summary>
        private readonly List<KeyValuePair<Type, Func<object, IDragHandler>>> _handlers = new List<KeyValuePair<Type, Func<object, IDragHandler>>>();
        /// <summary>
        /// What the left button was pressed on; it is cleared when a drag starts, so one press
        /// starts at most one drag.
        /// </summary>
        private object _pressedItem;
        private Point _pressedAt;
        /// <summary>
        /// Non-null only while a drag runs; the effect properties and event forwarding depend on
        /// it.
        /// </summary>
        private IDragHandler _handler;
        private DragDropAdorner _adorner;

        public Dragger(DiagramPanel panel)
        {
            _panel = panel;
        }

        public void RegisterHandler<T>(Func<object, IDragHandler> createHandler)
        {
            _handlers.Add(new KeyValuePair<Type, Func<object, IDragHandler>>(typeof(T), createHandler));
        }

        public DragDropEffects SuccessEffect
        {
            get { return _handler != null ? _handler.SuccessEffect : DragDropEffects.None; }
        }

        public DragDropEffects NoneEffect
        {
            get { return _handler != null ? _handler.NoneEffect : DragDropEffects.None; }
        }

        public void PreviewLeftButtonDown()
        {
            // The press position is kept in panel coordinates for the distance check in MouseMove.
            _pressedAt = _panel.PointFromScreen(Behaviors.Mouse.Position);
            _pressedItem = ItemAt(_pressedAt);
        }

        public void MouseMove(MouseButtonState leftButton)
        {
            // Nothing happens without a pressed button, without a pressed item, or while a drag is
            // already running.
            if (leftButton != MouseButtonState.Pressed || _pressedItem == null || _handler != null)
            {
                return;
            }

            var moved = _panel.PointFromScreen(Behaviors.Mouse.Position) - _pressedAt;
            // The drag starts only once the movement reaches the system minimum on at least one
            // axis. Example: with minimums of 4, a movement of (2, 1) does not start it, but (5,
            // 0) does.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var item = _pressedItem;
            _pressedItem = null;
            var create = _handlers.Where(handler => handler.Key.IsInstanceOfType(item)).Select(handler => handler.Value).FirstOrDefault();
            _handler = create != null ? create(item) : null;
            // A handler whose SuccessEffect is None refuses the drag, and so does a missing
            // handler.
            if (_handler == null || _handler.SuccessEffect == DragDropEffects.None)
            {
                _handler = null;
                return;
            }

            try
            {
                _handler.Start();
                ShowAdorner(_handler.AdornerContent);
                // DoDragDrop blocks until the drop or cancel. The data object carries the handler
                // itself under the IDragHandler type.
                DragDrop.DoDragDrop(_panel, new DataObject(typeof(IDragHandler), _handler), _handler.SuccessEffect);
            }
            finally
            {
                // Runs even if the drag throws, so the adorner is removed and the handler is
                // stopped in every case.
                HideAdorner();
                _handler.Stop();
                _handler = null;
            }
        }

        /// <summary>
        /// Returns the handler's answer for the item under the mouse, or false when no drag runs.
        /// The adorner is updated so its content follows the mouse.
        /// </summary>
        public bool DragOver()
        {
            if (_handler == null)
            {
                return false;
            }

            var result = _handler.DragOver(CurrentItem);
            if (_adorner != null)
            {
                _adorner.Update();
            }

            return result;
        }

        public void Drop()
        {
            if (_handler != null)
            {
                _handler.Drop(CurrentItem);
            }
        }

        public void DragLeave()
        {
            if (_handler != null)
            {
                _handler.DragLeave(CurrentItem);
            }
        }

        private IId CurrentItem
        {
            // Items that do not implement IId, such as the bare canvas, reach the handler as null.
            get { return ItemAt(_panel.PointFromScreen(Behaviors.Mouse.Position)) as IId; }
        }

        /// <summary>
        /// The item at a point of the panel: a connection point or an element on an element control, a link, or the canvas
        /// </summary>
        private object ItemAt(Point position)
        {
            var hit = _panel.InputHitTest(position) as UIElement;
            // A hit on any visual inside an element control is resolved to that control.
            var elementControl = hit as ElementControl ?? (hit != null ? hit.FindVisualParent<ElementControl>() : null);
            if (elementControl != null)
            {
                // The element control picks a connection point or its element from the mouse's
                // screen position.
                return elementControl.GetModelFromPoint(Behaviors.Mouse.Position);
            }

            // Falls back to the item the panel finds at the point, then to the canvas if that was
            // hit; the result is null when neither applies.
            return (object)_panel.FromPoint(position) ?? hit as ElementDrawingCanvas;
        }

        private void ShowAdorner(FrameworkElement content)
        {
            var layer = AdornerLayer.GetAdornerLayer(_panel);
            // No adorner is shown when the handler has no content or the panel has no adorner
            // layer.
            if (content != null && layer != null)
            {
                _adorner = new DragDropAdorner(_panel, content);
                layer.Add(_adorner);
            }
        }

        private void HideAdorner()
        {
            if (_adorner != null)
            {
                AdornerLayer.GetAdornerLayer(_panel).Remove(_adorner);
                _adorner = null;
            }
        }
    }
}
