/*
 * Wraps an action and an optional predicate as a WPF ICommand so view-model methods can be bound
 * to controls. CanExecute is true whenever no predicate was given.
 */
using System;
using System.Windows.Input;

namespace DistanceBetweenPoints
{
    public class RelayCommand : ICommand
    {
        private Action<object> Action { get; set; }
        private Func<object, bool> Predicate { get; set; }
        // Нельзя использовать в DataContext (привязывать напрямую к элементам UI) принимают только один параметр object
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            Action = execute;
            Predicate = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested makes WPF re-query CanExecute on its
            // own input events.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
        public bool CanExecute(object parameter)
        {
            return Predicate == null || Predicate(parameter);
        }

        public void Execute(object parameter)
        {
            Action(parameter);
        }
    }
}
