/*
 * Runs commands from a text box. Enter runs EnterCommand and Escape runs EscapeCommand. Once the
 * text reaches two or more characters, a 400 ms DispatcherTimer also runs EnterCommand
 * automatically. The timer is created in OnAttached and started or stopped on each text change.
 * Every command run stops the timer, so a pending tick cannot run the command a second time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class KeyboardCommandTrigger : Behavior<TextBox>
    {
        /// <summary>
        /// Created disabled and bound to the text box's dispatcher, so its tick runs on the UI
        /// thread.
        /// </summary>
        private DispatcherTimer _timer;
        public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.Register("EnterCommand", typeof(ICommand), typeof(KeyboardCommandTrigger), new PropertyMetadata(null));
        public static readonly DependencyProperty EscapeCommandProperty = DependencyProperty.Register("EscapeCommand", typeof(ICommand), typeof(KeyboardCommandTrigger), new PropertyMetadata(null));

        protected override void OnAttached()
        {
            _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(400), DispatcherPriority.Normal,(s,a)=>ExecuteEnterCommand(),AssociatedObject.Dispatcher){IsEnabled = false};
            AssociatedObject.KeyDown += AssociatedObjectOnKeyDown;
            AssociatedObject.TextChanged += AssociatedObjectTextChanged;
        }

        private void AssociatedObjectTextChanged(object sender, TextChangedEventArgs e)
        {
            // Two or more characters start the timer and fewer stop it. Example: deleting "ab"
            // down to "a" stops the timer and cancels the pending automatic run.
            if (AssociatedObject.Text.Length >= 2)
            {
                _timer.Start();
            }
            else
            {
                _timer.Stop();
            }
        }

        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            switch (keyEventArgs.Key)
            {
                case Key.Enter:
                    ExecuteEnterCommand();
                    return;
                case Key.Escape:
                    ExecuteEscapeCommand();
                    return;
            }

        }

        /// <summary>
        /// The timer is stopped before the command runs. The command gets null as its parameter and
        /// is skipped when it is unset or CanExecute returns false.
        /// </summary>
        private void ExecuteEnterCommand()
        {
            _timer.Stop();
            if (EnterCommand != null && EnterCommand.CanExecute(null))
            {
                EnterCommand.Execute(null);
            }
        }

        /// <summary>
        /// Escape also stops the timer, so cancelling drops any pending automatic run of
        /// EnterCommand.
        /// </summary>
        private void ExecuteEscapeCommand()
        {
            _timer.Stop();
            if (EscapeCommand != null && EscapeCommand.CanExecute(null))
            {
                EscapeCommand.Execute(null);
            }
        }

        public ICommand EnterCommand
        {
            get { return (ICommand)GetValue(EnterCommandProperty); }
            set { SetValue(EnterCommandProperty, value); }
        }

        public ICommand EscapeCommand
        {
            get { return (ICommand)GetValue(EscapeCommandProperty); }
            set { SetValue(EscapeCommandProperty, value); }
        }
    }
}
