using System;
using System.Windows.Input;

namespace InsertCivilData.Entities.Views.Misc.Components
{
    /// <summary>
    /// Typed command of the windows' view models: runs its action with the parameter cast to T (the window
    /// or the closeable that the button hands over).
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
