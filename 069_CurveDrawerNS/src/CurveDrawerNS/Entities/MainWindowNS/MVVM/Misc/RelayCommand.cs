/*
 * Two command classes that hand Execute and CanExecute to delegates given at construction, one
 * with an untyped parameter and one casting it to T. Both raise CanExecuteChanged through WPF's
 * CommandManager, so bound controls re-ask CanExecute whenever WPF requeries.
 */
using System;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> executeAction;
        private readonly Func<object, bool> canExecuteFunc;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            executeAction = execute;
            canExecuteFunc = canExecute;
        }

        /// <summary>
        /// Handlers are attached to the global RequerySuggested event, so the command raises no
        /// event of its own; WPF fires it on input and focus changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Without a predicate the command can always run.
        /// </summary>
        public bool CanExecute(object parameter) =>
            canExecuteFunc == null
            || canExecuteFunc(parameter);

        public void Execute(object parameter) => executeAction(parameter);
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> canExecute;
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            this.execute = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                // Rejecting null here means Execute can call the delegate without a check.
                throw new ArgumentNullException(nameof(execute));
            }
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // The cast throws if the parameter is not a T, and unboxing a null parameter to a
            // value-type T throws as well.
            return canExecute == null || canExecute((T) parameter);
        }

        public void Execute(object parameter)
        {
            execute((T) parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;

            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
