/*
 * Wraps delegates as a WPF ICommand. With no canExecute delegate the command is always enabled.
 * CanExecuteChanged is tied to CommandManager.RequerySuggested, so WPF re-queries the enabled
 * state on its own triggers.
 */
using System;
using System.Windows.Input;

namespace RevitFloorHoleCaps.Entities.Interface.VM
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> executeAction;
        private readonly Func<object, bool> canExecuteFunc;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.executeAction = execute;
            this.canExecuteFunc = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter)
        {
            return canExecuteFunc == null || canExecuteFunc(parameter);
        }

        public void Execute(object parameter)
        {
            executeAction(parameter);
        }
    }
}
