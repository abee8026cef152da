/*
 * Command that forwards Execute and CanExecute to the delegates it is given; with no canExecute it
 * is always executable, and CanExecuteChanged is wired to CommandManager.RequerySuggested so WPF's
 * own requery raises it.
 */
using System;
using System.Windows.Input;

namespace ML2.NewPickObjectAndOptionsBar.View
{
    public class RelayCommand : ICommand
    {
        private Action<object> _execute;
        private Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
