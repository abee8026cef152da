/*
 * A typed ICommand that casts the WPF command parameter to T before calling its delegates. It
 * rejects a null execute action and treats a missing predicate as always enabled. Re-query is left
 * to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    internal class RelayCommand<T> : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }


        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        /// <summary>
        /// This constructor chains to the two-argument one, so the null check runs there before
        /// this body assigns the same delegate again.
        /// </summary>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            _execute = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // The parameter must be castable to T. Another type throws InvalidCastException, and a
            // null parameter throws when T is a value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
