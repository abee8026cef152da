/*
 * Generic ICommand that casts the command parameter to T before calling the execute delegate or
 * the optional predicate. A missing predicate means the command can always run. Re-query
 * notifications come from CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    internal class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;

        /// <summary>
        /// Chains to the two-argument constructor, so the null check on execute applies here too.
        /// </summary>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            _execute = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException when the bound parameter is not a T. It throws
            // NullReferenceException when the parameter is null and T is a value type.
            return _canExecute == null || _canExecute((T)parameter); 
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
        
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
