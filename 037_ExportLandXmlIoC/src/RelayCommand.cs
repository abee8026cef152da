/*
 * A generic WPF ICommand that forwards Execute and CanExecute to delegates, casting the untyped
 * parameter to T, and relies on CommandManager to tell bindings when to query CanExecute again.
 */
using System;
using System.Windows.Input;

internal sealed class RelayCommand<T> : ICommand
{
    private readonly Predicate<T> _canExecute;
    private readonly Action<T> _execute;

    public RelayCommand(Action<T> execute)
        : this(execute, null)
    {
    }

    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        // Rejects a null action up front, so Execute never has to check for it.
        if (execute == null)
            throw new ArgumentNullException(StringResolver.Get(1683978359));

        _execute = execute;
        _canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        // Without a predicate the command is always enabled. The cast throws if the parameter is
        // not a T, or if it is null and T is a value type.
        return _canExecute == null || _canExecute((T)parameter);
    }

    public void Execute(object parameter)
    {
        _execute((T)parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        // Relies on CommandManager.RequerySuggested, so CanExecute is queried again when WPF
        // detects input or focus changes, not when the predicate's data changes.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }
}
