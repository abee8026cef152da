/*
 * Two ICommand types pass WPF command calls on to delegates given at construction. CanExecute
 * returns true when no predicate was supplied and otherwise returns the predicate's answer.
 * Execute hands the command parameter straight to the action, and the generic form casts it to T
 * first. Both attach CanExecuteChanged to CommandManager.RequerySuggested, so WPF re-queries
 * CanExecute on its own input events.
 */
using System;
using System.Windows.Input;
using JetBrains.Annotations;

namespace ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel
{
    /// <summary>
    /// RelayCommand
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields readonly

        private readonly Action<object> executeAction;
        private readonly Func<object, bool> canExecuteFunc;

        #endregion

        #region Constructors

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.executeAction = execute;
            this.canExecuteFunc = canExecute;
        }

        #endregion

        #region Methods

        public bool CanExecute(object parameter)
        {
            return canExecuteFunc == null || canExecuteFunc(parameter);
        }

        public void Execute(object parameter)
        {
            executeAction(parameter);
        }
        #endregion

        #region Events

        /// <summary>
        /// Subscribers go onto the static CommandManager event, so WPF, not this object, decides
        /// when CanExecute is evaluated again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        #endregion
    }


    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates. The default return value for the CanExecute method is 'true'.
    /// </summary>
    /// <typeparam name="T">Type of the parameter passed to the delegates</typeparam>
    public class RelayCommand<T> : ICommand
    {
        #region Fields readonly

        readonly Predicate<T> canExecutePredicate;
        readonly Action<T> executeAction2;
        #endregion

        #region Constructors

        public RelayCommand(Action<T> execute) : this(execute, null)
        {
            executeAction2 = execute;
        }
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            // Rejecting a null action at construction means Execute is never called on a null
            // delegate.
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));

            executeAction2 = execute;
            canExecutePredicate = canExecute;
        }
        #endregion

        #region Methods

        public bool CanExecute(object parameter)
        {
            
            // The cast (T) throws on a null parameter when T is a value type, and on a parameter
            // of any other type.
            return canExecutePredicate == null || canExecutePredicate((T) parameter);
        }

        public void Execute(object parameter)
        {
            executeAction2((T)parameter);
        }

        #endregion

        #region Events

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        #endregion
    }
}
