/*
 * ICommand adapters over delegates: Execute calls the given action, CanExecute asks the optional
 * predicate, and the generic form casts the parameter to T before its typed delegates.
 */
using System;
using System.Windows.Input;

namespace Dravevio.LogicController.Gui
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Subscribers are handed to CommandManager.RequerySuggested, so WPF re-queries when it
            // suggests, not when this command changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }

    public class RelayCommand<T> : RelayCommand
    {
        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
            : base(parameter => execute((T)parameter), canExecute == null ? (Predicate<object>)null : parameter => canExecute((T)parameter))
        {
        }
    }
}
