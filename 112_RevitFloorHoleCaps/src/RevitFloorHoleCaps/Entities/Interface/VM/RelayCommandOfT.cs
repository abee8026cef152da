/*
 * Typed ICommand that casts the command parameter to T before calling the predicate or the action.
 * A parameter of another type throws InvalidCastException, and null throws when T is a value type.
 */
using System;
using System.Windows.Input;

namespace RevitFloorHoleCaps.Entities.Interface.VM
{
    public class RelayCommand<T> : ICommand
    {
        readonly Predicate<T> canExecutePredicate;
        readonly Action<T> executeDelegate;

        /// <summary>
        /// Chains to the validating constructor, so a null execute throws before this body runs.
        /// </summary>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
            this.executeDelegate = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            this.executeDelegate = execute;
            this.canExecutePredicate = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecutePredicate == null || this.canExecutePredicate((T)parameter);
        }

        public void Execute(object parameter)
        {
            this.executeDelegate((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
