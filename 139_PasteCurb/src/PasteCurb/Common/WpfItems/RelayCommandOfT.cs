using System;
using System.Windows.Input;

namespace PasteCurb.Common.WpfItems
{
    /// <summary>
    /// Команда для выполнения действий в <i>View Model</i>.
    /// </summary>
    /// <typeparam name="T">Тип параметра, который передаётся в команду при нажатии.</typeparam>
    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> canExecute2;
        private readonly Action<T> execute2;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        { 
            // This repeats the chained constructor's assignment. That constructor has already
            // thrown if execute is null.
            execute2 = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            execute2 = execute ?? throw new ArgumentNullException("execute");
            canExecute2 = canExecute;
        }

        /// <summary>
        /// The parameter is cast to T, so a parameter of another type throws InvalidCastException.
        /// A null parameter throws when T is a non-nullable value type.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute2 == null || canExecute2((T)parameter);

        public void Execute(object parameter) => execute2((T)parameter);

        /// <summary>
        /// Возникает, когда предполагается, что CanExecute поменялся.
        /// Чтобы не задумываться о том, когда менять, можно просто
        /// навесить обработчик на стандартный <i>CommandManager.RequerySuggested</i>.
        /// <para>(WPF автоматически вызывает это событие, когда стоит обработчик)</para>
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Subscribers are held by CommandManager and refreshed whenever WPF suggests a
            // requery.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
