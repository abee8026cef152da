/*
 * Wraps an execute delegate and an optional can-execute delegate as a WPF ICommand.
 */
using System;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc {
    public class RelayCommand : ICommand {
        private Action<object> _execute;
        private Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null) {
            this._execute = execute;
            this._canExecute = canExecute;
        }

        /// <summary>
        /// Forwards to CommandManager.RequerySuggested, so WPF re-queries CanExecute on input and
        /// focus changes and no manual raise is needed.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) {
            // A null predicate means the command is always enabled.
            return _canExecute == null || this._canExecute(parameter);
        }

        public void Execute(object parameter) {
            this._execute(parameter);
        }
    }
}
