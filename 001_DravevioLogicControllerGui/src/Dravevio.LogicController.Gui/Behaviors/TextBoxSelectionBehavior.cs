/*
 * Focuses the first TextBox found inside an items control and selects all of its text once the
 * control has loaded. The behavior learns about the load through a weak event manager. It then
 * waits for the text box's next LayoutUpdated before focusing, and removes that handler after its
 * first run, so the selection happens once per load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Dravevio.LogicController.Gui.Extensions;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class TextBoxSelectionBehavior : Behavior<ItemsControl>, IWeakEventListener
    {
        private EventHandler _layoutUpdateHandler;
        protected override void OnAttached()
        {
            WeakEventManager.ControlLoadedEventManager.AddListener(AssociatedObject, this);
        }

        /// <summary>
        /// Returns true for every event, including events from other managers, which tells the weak
        /// event system the event was handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof (WeakEventManager.ControlLoadedEventManager))
            {
                PrepareTextBoxSelection();
            }

            return true;
        }

        private void PrepareTextBoxSelection()
        {
            var textbox = AssociatedObject.FindVisualChild<TextBox>();

            if (textbox != null)
            {
                // The delegate is kept in a field so that the same instance can be unsubscribed
                // later; a second load overwrites the field.
                _layoutUpdateHandler = (s, a) => TextBoxOnLayoutUpdated(textbox);
                textbox.LayoutUpdated += _layoutUpdateHandler;
            }
        }

        private void TextBoxOnLayoutUpdated(TextBox textbox)
        {
            if (textbox != null)
            {
                textbox.LayoutUpdated -= _layoutUpdateHandler;
                Keyboard.Focus(textbox);
                textbox.SelectAll();
            }
        }
    }
}
