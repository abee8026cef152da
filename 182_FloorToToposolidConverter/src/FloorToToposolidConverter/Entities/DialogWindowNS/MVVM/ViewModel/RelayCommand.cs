/*
 * Command that forwards Execute to a stored action and CanExecute to an optional predicate; a
 * missing predicate counts as always executable. CanExecuteChanged subscribes handlers to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute whenever it re-evaluates commands.
 */
using System;
using System.Windows.Input;

namespace FloorToToposolidConverter.Entities.DialogWindowNS.MVVM.ViewModel
{
    public class RelayCommand : ICommand
    {
        private Action<object> executeAction;
        private Func<object, bool> canExecutePredicate;
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.executeAction = execute;
            this.canExecutePredicate = canExecute;
        }
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
        public bool CanExecute(object parameter) => (this.canExecutePredicate == null) || (this.canExecutePredicate(parameter));
        public void Execute(object parameter) => this.executeAction(parameter);
    }
}
