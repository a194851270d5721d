/*
 * Starts a drag-and-drop from a user control only after the mouse has moved far enough from where
 * Start was called. Start records the item, the allowed effects and the starting point, and hooks
 * the control's preview mouse events. Moving more than DetectionSize runs the drag, while
 * releasing the left button first cancels it. Either outcome ends in Cleanup, which resets the
 * state and unhooks both handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravevio.LogicController.Gui.Controls
{
    public class DragDetect
    {
        /// <summary>
        /// The distance is measured in the same units as Mouse.GetPosition. A move from (0,0) to
        /// (6,8) has length 10 exactly and does not start a drag, while a move to (6,9) does.
        /// </summary>
        private const double DetectionSize = 10;
        private readonly UserControl _guardedControl;
        private Point _startPoint;
        private object _dragItem;
        private DragDropEffects _allowedEffects;

        public DragDetect(UserControl guardedControl)
        {
            _guardedControl = guardedControl;
        }

        public void Start(object dragItem, DragDropEffects allowedEffects)
        {
            _allowedEffects = allowedEffects;
            _dragItem = dragItem;
            _startPoint = Mouse.GetPosition(_guardedControl);
            _guardedControl.PreviewMouseMove += OnPreviewMouseMove;
            _guardedControl.PreviewMouseLeftButtonUp += OnPreviewMouseUp;
        }

        public void Stop()
        {
            Cleanup();
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Cleanup();
        }

        private void Cleanup()
        {
            _dragItem = null;
            _allowedEffects = 0;
            _startPoint= new Point();
            _guardedControl.PreviewMouseMove -= OnPreviewMouseMove;
            _guardedControl.PreviewMouseLeftButtonUp -= OnPreviewMouseUp;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            var mousePosition = Mouse.GetPosition(_guardedControl);
            var movedDistance = mousePosition - _startPoint;
            if (movedDistance.Length > DetectionSize)
            {
                var oldCurser = _guardedControl.Cursor;
                _guardedControl.Cursor = Cursors.ScrollWE;
                // DoDragDrop does not return until the drop finishes. Cleanup then runs and the
                // saved cursor is restored.
                DragDrop.DoDragDrop(_guardedControl, _dragItem, _allowedEffects);
                Cleanup();
                _guardedControl.Cursor = oldCurser;
            }
        }
    }
}
