/*
 * Drag handler that moves the selected elements. Start takes a snapshot of the selection and
 * builds dashed outlines laid out relative to the selection's top-left corner. During the drag,
 * that outline canvas is shifted to where the corner would land. On drop, the corner's new
 * position is snapped to the raster, and if it moved, one RepositionElementCommand moves all the
 * elements; the link lookup is handed to the command with them. Positions are in canvas
 * coordinates taken from the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Drags the selected elements: their outlines follow the mouse, the drop moves them on the raster (undoable)
    /// </summary>
    public class ElementMover : IDragHandler
    {
        private readonly DiagramPanel _panel;
        private readonly Func<IEnumerable<IVisualElement>> _selection;
        private readonly Func<Id, IVisualLink> _getLink;
        private readonly ICommandCreator _commandCreator;
        /// <summary>
        /// The elements being moved, fixed when the drag starts.
        /// </summary>
        private List<IVisualElement> _elements;
        /// <summary>
        /// Mouse position in canvas coordinates when the drag started.
        /// </summary>
        private Point _start;
        /// <summary>
        /// Top-left corner of the box around all the moved elements.
        /// </summary>
        private Point _origin;
        private Canvas _outlines;

        public ElementMover(DiagramPanel panel, Func<IEnumerable<IVisualElement>> selection, Func<Id, IVisualLink> getLink, ICommandCreator commandCreator)
        {
            _panel = panel;
            _selection = selection;
            _getLink = getLink;
            _commandCreator = commandCreator;
        }

        public void Start()
        {
            // The selection must not be empty: Min and Max below throw on an empty list.
            _elements = _selection().ToList();
            _start = MousePosition;
            // Example: elements at (40,20) and (100,60) give an origin of (40,20), so their
            // outlines sit at (0,0) and (60,40).
            _origin = new Point(_elements.Min(element => element.Position.X), _elements.Min(element => element.Position.Y));
            // Outlines do not take hit tests, so hit-testing during the drag finds the items
            // beneath them.
            _outlines = new Canvas { IsHitTestVisible = false };
            foreach (var element in _elements)
            {
                var outline = new System.Windows.Shapes.Rectangle { Width = element.Width, Height = element.Height, Stroke = Brushes.Gray, StrokeDashArray = new DoubleCollection { 2, 2 } };
                Canvas.SetLeft(outline, element.Position.X - _origin.X);
                Canvas.SetTop(outline, element.Position.Y - _origin.Y);
                _outlines.Children.Add(outline);
            }

            // The outline canvas spans from the origin to the farthest right and bottom element
            // edges.
            _outlines.Width = _elements.Max(element => element.Position.X + element.Width) - _origin.X;
            _outlines.Height = _elements.Max(element => element.Position.Y + element.Height) - _origin.Y;
            MoveOutlines();
        }

        public bool DragOver(IId itemAtPosition)
        {
            MoveOutlines();
            return true;
        }

        public void Drop(IId itemAtPosition)
        {
            // Example: origin (40,20) and a mouse movement of (13,7) give a target of (53,27)
            // before snapping; the command receives the old and new corner.
            var target = Raster.Snap(Target);
            // Dropping at the same raster position creates no command.
            if (target != _origin)
            {
                var command = _commandCreator.Create<RepositionElementCommand, IEnumerable<IVisualElement>, Point, Point, Func<Id, IVisualLink>>(_elements, _origin, target, _getLink);
                if (command.CanExecute().Success)
                {
                    command.Execute();
                }
            }
        }

        public void DragLeave(IId itemAtPosition)
        {
        }

        public FrameworkElement AdornerContent
        {
            get { return _outlines; }
        }

        public DragDropEffects SuccessEffect
        {
            get { return DragDropEffects.Move; }
        }

        public DragDropEffects NoneEffect
        {
            get { return DragDropEffects.None; }
        }

        public void Stop()
        {
            // Releases the outlines; Start must run again before the next drag.
            _outlines = null;
        }

        private Point MousePosition
        {
            // PointFromScreen accounts for the canvas's zoom, so the positions are in unscaled
            // canvas units.
            get { return _panel.Canvas.PointFromScreen(Behaviors.Mouse.Position); }
        }

        private Point Target
        {
            // The corner shifted by the mouse movement since the drag started.
            get { return _origin + (MousePosition - _start); }
        }

        private void MoveOutlines()
        {
            // The target is converted into panel coordinates and used as the outlines' margin,
            // placing them at the target inside the adorner.
            var onPanel = _panel.Canvas.TranslatePoint(Target, _panel);
            _outlines.Margin = new Thickness(onPanel.X, onPanel.Y, 0, 0);
        }
    }
}
