/*
 * Typed variant of the relay command in which both delegates receive the parameter cast to T, and
 * CanExecuteChanged is tied to CommandManager.RequerySuggested. The constructor rejects a null
 * execute action with ArgumentNullException. A missing predicate means always executable.
 */
using System;
using System.Windows.Input;

namespace FloorToToposolidConverter.Entities.DialogWindowNS.MVVM.ViewModel
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> executeCallback;
        private readonly Predicate<T> canExecute;
        public RelayCommand(Action<T> execute) : this(execute, null)
        {

        }
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null) throw new ArgumentNullException("execute");
            this.executeCallback = execute;
            this.canExecute = canExecute;
        }
        public bool CanExecute(object parameter)
        {
            // The cast throws when the parameter is not a T, including null when T is a value
            // type.
            return canExecute == null || canExecute((T)parameter);
        }
        public void Execute(object parameter)
        {
            executeCallback((T)parameter);
        }
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
