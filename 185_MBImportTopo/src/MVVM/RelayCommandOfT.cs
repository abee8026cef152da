/*
 * Typed ICommand that casts the parameter to T before calling the execute action or the optional
 * predicate. A null predicate makes CanExecute return true, and CanExecuteChanged is relayed to
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace MBImportTopo.MVVM
{
    public class RelayCommand<T> : ICommand
    {
        readonly Predicate<T> canExecuteFunc;
        readonly Action<T> executeAction;

        /// <summary>
        /// Chains to the two-argument constructor, so a null execute throws ArgumentNullException
        /// there.
        /// </summary>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            executeAction = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException(StringDecryptor.GetString(529993759));

            executeAction = execute;
            canExecuteFunc = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException when the parameter is not a T.
            return canExecuteFunc == null || canExecuteFunc((T)parameter);
        }

        public void Execute(object parameter)
        {
            executeAction((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
