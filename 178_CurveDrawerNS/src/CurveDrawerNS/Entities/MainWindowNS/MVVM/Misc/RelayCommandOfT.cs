/*
 * Typed relay command: WPF's object parameter is cast to T before it reaches the predicate or the
 * action, and requery notification goes through CommandManager.
 */
using System;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> canExecutePredicate;
        private readonly Action<T> executeAction2;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
            executeAction2 = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            // A null action is rejected here, so Execute can call it without a check.
            if (execute == null) throw new
               ArgumentNullException("execute");
            executeAction2 = execute;
            canExecutePredicate = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A parameter that is not a T throws InvalidCastException, and a null parameter with a
            // value-type T throws NullReferenceException.
            return canExecutePredicate == null || canExecutePredicate((T)parameter);
        }

        public void Execute(object parameter)
        {
            executeAction2((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
