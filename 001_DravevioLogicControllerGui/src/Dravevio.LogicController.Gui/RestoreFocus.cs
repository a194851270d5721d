/*
 * Moves WPF keyboard focus back to a given element on disposal, so Keep can run an action that
 * moves focus and then refocus the element.
 */
using System;
using System.Windows;

namespace Dravevio.LogicController.Gui
{
    public class RestoreFocus : IDisposable 
    {
        private readonly FrameworkElement _currentlyFocused;

        public RestoreFocus(FrameworkElement element) 
        {
            _currentlyFocused = element;
        }

        public static void Keep(FrameworkElement logicControllerEditor, Action action)
        {
            using (new RestoreFocus(logicControllerEditor))
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Does nothing for a null or non-focusable element.
        /// </summary>
        public void Dispose() 
        {
            if (_currentlyFocused != null && _currentlyFocused.Focusable)
            {
                _currentlyFocused.Focus();
            }
        }
    }
}
