/*
 * A non-generic ICommand that forwards Execute to a delegate and CanExecute to an optional
 * predicate. Without a predicate the command is always enabled. CanExecuteChanged is tied to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own schedule.
 */
using System;
using System.Windows.Input;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    public class RelayCommand : ICommand
    {
        private Action<object> execute;
        private Func<object, bool> canExecute;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute.Invoke(parameter);
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
