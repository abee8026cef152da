/*
 * Untyped ICommand that forwards Execute to a delegate and CanExecute to an optional predicate. A
 * missing predicate means the command can always run. CanExecuteChanged is wired to
 * CommandManager.RequerySuggested, so bound controls re-query whenever WPF suggests a refresh
 * rather than on explicit raises.
 */
using System;
using System.Windows.Input;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            if (canExecute != null)
            {
                return canExecute(parameter);
            }
            return true;
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
