/*
 * A generic WPF ICommand that forwards Execute and CanExecute to delegates, casting the object
 * parameter to T. CanExecuteChanged is routed to CommandManager.RequerySuggested, so WPF
 * re-queries it on its own.
 */
using System;
using System.Windows.Input;

namespace ResultingSurfaceIoC.Entities.DialogWindowNS.MVVM.ViewModel
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        /// <summary>
        /// Chains to the two-argument constructor, which does the null check, with no predicate.
        /// </summary>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            _execute = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// A missing predicate means the command can always run; a parameter that is not a T makes
        /// the cast throw.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        /// <summary>
        /// No handler list is kept here; handlers attach straight to the static RequerySuggested
        /// event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
