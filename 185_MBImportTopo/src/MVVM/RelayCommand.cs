/*
 * ICommand that forwards Execute to the given delegate and CanExecute to an optional predicate; a
 * missing predicate means the command is always enabled. CanExecuteChanged is relayed to
 * CommandManager.RequerySuggested, so bound controls re-query on WPF's requery events.
 */
using System;
using System.Windows.Input;

namespace MBImportTopo.MVVM
{
    public class RelayCommand : ICommand
    {
        private Action<object> executeAction2;
        private Func<object, bool> canExecuteFunc2;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.executeAction2 = execute;
            this.canExecuteFunc2 = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecuteFunc2 == null || this.canExecuteFunc2(parameter);
        }

        public void Execute(object parameter)
        {
            this.executeAction2(parameter);
        }
    }
}
