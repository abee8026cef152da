/*
 * Wraps a pair of delegates as a WPF ICommand, passing the parameter through untyped.
 */
using System;
using System.Windows.Input;

namespace EnvTopo.Entities.RevitViewNS.MVVM.VM
{
    public class RelayCommand : ICommand
    {
        private Action<object> execute;

        private Func<object, bool> canExecute;

        /// <summary>
        /// Forwarded to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on its own
        /// rather than waiting for an explicit raise.
        /// </summary>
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
            // With no predicate supplied, the command is always enabled.
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
