using System;
using System.Windows.Input;

namespace VALRARO.MVVM
{
    /*
     * 1.Simple one way command to relay to command to the underlining view model
     * 2.Thi is a generic and allows us to pass a parameter whilst creating command
     */
    public class RelayCommand<T> : ICommand
    {
        #region Fields

        private readonly Predicate<T> canExecutePredicate;
        private readonly Action<T> executeAction;

        #endregion

        #region Constructor

        /// <summary>
        /// The chained constructor already rejects a null action and sets it, so the assignment in
        /// this body repeats it.
        /// </summary>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            executeAction = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            executeAction = execute;
            canExecutePredicate = canExecute;
        }

        #endregion

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // The parameter is cast to T, so a parameter of the wrong type throws
            // InvalidCastException; null is accepted only when T is a reference or nullable type.
            bool tmp = canExecutePredicate == null || canExecutePredicate((T)parameter);
            return tmp;
        }

        public void Execute(object parameter)
        {
            // Same cast rule as CanExecute: the bound parameter must be a T.
            executeAction((T)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        #endregion
    }
}
