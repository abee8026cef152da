/*
 * Generic ICommand that casts the command parameter to T before calling the execute and
 * can-execute delegates. Its CanExecuteChanged is forwarded to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc {
    public class RelayCommand<T> : ICommand {
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;
        
        public RelayCommand(Action<T> execute) : this(execute, null) {
            _execute = execute;
        }

        /// <summary>
        /// A null execute delegate throws ArgumentNullException, while a null predicate leaves the
        /// command always enabled.
        /// </summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute) {
            if (execute == null) {
                throw new ArgumentNullException(nameof (execute));
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) {
            // The cast to T throws InvalidCastException for a parameter of another type, and a
            // null parameter throws when T is a value type.
            bool res = _canExecute == null || this._canExecute((T) parameter);
            return res;
        }

        public void Execute(object parameter) {
            _execute((T) parameter);
        }

        /// <summary>
        /// WPF re-evaluates CanExecute when CommandManager raises RequerySuggested on input and
        /// focus changes.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add {
                CommandManager.RequerySuggested += value;
            }

            remove {
                CommandManager.RequerySuggested -= value;
            }
        }
    }
}
