/*
 * Non-generic WPF ICommand that forwards Execute and CanExecute to delegates given at
 * construction; a null canExecute leaves the command always enabled.
 */
namespace AlignToSurface.Entities.View.MVVM
{
    using System;
    using System.Windows.Input;
    public class RelayCommand : ICommand
    {
        private Action<object> executeAction;
        private Func<object, bool> canExecuteFunc;
        public RelayCommand(Action<object> execute,
                            Func<object, bool> canExecute = null)
        {
            this.executeAction = execute;
            this.canExecuteFunc = canExecute;
        }

        /// <summary>
        /// Hooks handlers onto CommandManager.RequerySuggested, so WPF re-evaluates CanExecute
        /// whenever its command manager suggests a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return (this.canExecuteFunc == null || this.canExecuteFunc(parameter));
        }

        public void Execute(object parameter)
        {
            this.executeAction(parameter);
        }
    }
}
