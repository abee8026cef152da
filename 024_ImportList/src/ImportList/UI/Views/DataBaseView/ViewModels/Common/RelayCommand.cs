/*
 * Wraps an Action as a WPF ICommand. Execute runs the action, and CanExecute returns the flag
 * fixed at construction, ignoring the parameter in both cases.
 */
using System;
using System.Windows.Input;

namespace ImportList.UI.Views.DataBaseView.ViewModels.Common
{
    public class RelayCommand : ICommand
    {
        private Action _action;

        private bool _canExecute;

        public RelayCommand(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter)
        {
            var result = _canExecute;
            return result;
        }

        public void Execute(object? parameter)
        {
            _action();
        }
    }
}
