/*
 * Wraps an action and an optional predicate as a WPF ICommand, so a bound control runs the action
 * and enables itself by the predicate. Handlers added to CanExecuteChanged are attached to
 * CommandManager.RequerySuggested, so WPF's own requery passes trigger re-evaluation.
 */
using System;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc
{
    public class RelayCommand : ICommand
    {
        private Action<object> executeAction;
        
        private Func<object, bool> canExecuteFunc;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            executeAction = execute;
            canExecuteFunc = canExecute;
        }
    
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    
        public bool CanExecute(object parameter)
        {
            // No predicate means the command can always execute.
            return canExecuteFunc == null || canExecuteFunc(parameter);
        }
    
        public void Execute(object parameter)
        {
            executeAction(parameter);
        }
    }
    
}
