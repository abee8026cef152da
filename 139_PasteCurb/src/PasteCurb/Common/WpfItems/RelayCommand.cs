using System;
using System.Windows.Input;

namespace PasteCurb.Common.WpfItems
{
    /// <summary>
    /// Команда для выполнения действий в <i>View Model</i>.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Возникает, когда предполагается, что CanExecute поменялся.
        /// Чтобы не задумываться о том, когда менять, можно просто
        /// навесить обработчик на стандартный <i>CommandManager.RequerySuggested</i>.
        /// <para>(WPF автоматически вызывает это событие, когда стоит обработчик)</para>
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Forwarding to RequerySuggested makes WPF requery CanExecute on its own input and
            // focus changes. No manual raise is needed.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// A command without a predicate is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }
}
