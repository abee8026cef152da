/*
 * Typed ICommand that casts the command parameter to T before calling its delegates.
 * CanExecuteChanged is tied to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace DWGRCS.MVVM;

public class RelayCommand<T> : ICommand
{
    private readonly Action<T> _execute;
    private readonly Predicate<T> _canExecute;

    public RelayCommand(Action<T> execute) : this(execute, null)
    {
        _execute = execute;
    }

    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        // Execute is required; only the predicate may be null.
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        _execute = execute;
        _canExecute = canExecute;
    }

    /// <summary>
    /// The parameter must be a T. Any other type throws InvalidCastException, and null throws when
    /// T is a value type.
    /// </summary>
    public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);
    public void Execute(object parameter) => _execute((T)parameter);

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }
}
