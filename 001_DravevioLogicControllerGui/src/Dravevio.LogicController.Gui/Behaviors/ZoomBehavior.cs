/*
 * Lets the user zoom a control's worksheet with the mouse wheel while Ctrl alone is held. It hooks
 * the control's preview wheel event and steps the CurrentZoom of the WorksheetViewModel in its
 * DataContext up or down through ZoomInfo.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.ViewModel;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class ZoomBehavior : Behavior<Control>
    {
        private WorksheetViewModel Model
        {
            get
            {
                return (WorksheetViewModel)AssociatedObject.DataContext;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += OnMouseWheel;
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs mouseWheelEventArgs)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (mouseWheelEventArgs.Delta > 0)
                {
                    Model.CurrentZoom = ZoomInfo.IncreaseByWheel(Model.CurrentZoom);
                }
                else if (mouseWheelEventArgs.Delta < 0)
                {
                    Model.CurrentZoom = ZoomInfo.DecreaseByWheel(Model.CurrentZoom);
                }
                // Only a Ctrl-wheel event is marked handled, so plain wheel scrolling still
                // reaches the control. A zero delta is swallowed without changing the zoom.
                mouseWheelEventArgs.Handled = true;
            }
        }
    }
}
