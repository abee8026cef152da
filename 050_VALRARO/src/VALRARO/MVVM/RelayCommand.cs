/*
 * Wraps an action and an optional predicate as a WPF ICommand, forwarding CanExecuteChanged to
 * CommandManager.RequerySuggested so WPF asks CanExecute again on its own.
 */
using System;
using System.Windows.Input;

namespace VALRARO.MVVM
{
    /*
     * 1.Simple one way command to relay to command to the underlining view model
     */
    public class RelayCommand : ICommand
    {
        #region Fields
        private Action<object> execute;
        private Func<object, bool> canExecute;
        #endregion

        #region Constructor
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }
        #endregion

        #region ICommand Members
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
        public bool CanExecute(object parameter)
        {
            // A null predicate leaves the command enabled for any parameter; otherwise the
            // predicate's answer for this parameter decides.
            bool tmp = canExecute == null || canExecute(parameter);
            return tmp;
        }
        public void Execute(object parameter)
        {
            execute(parameter);
        }
        #endregion
    }
}
