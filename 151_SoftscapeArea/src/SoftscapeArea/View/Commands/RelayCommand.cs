/*
 * Wraps delegates as a WPF ICommand. The optional predicate decides whether the command can run,
 * and availability changes go through WPF's CommandManager.
 */
using System;
using System.Windows.Input;

namespace SoftscapeArea.View.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool>? canExecute = null)
        {
            // A null action throws here at construction, never later when the command runs.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged
        {
            // Handlers are attached to the global RequerySuggested event, which WPF raises after
            // input, so listeners re-check CanExecute without this class raising anything.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // This asks WPF to re-query every command, not just this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
