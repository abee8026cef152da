/*
 * Wraps a typed action and an optional predicate as a WPF ICommand, casting the untyped command
 * parameter to T before each call; a parameter of another type throws InvalidCastException. The
 * view models here build one on each command property read.
 */
using System;
using System.Windows.Input;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class GenericRelayCommand<T> : ICommand
{
    private readonly Predicate<T> _canExecute;
    private readonly Action<T> _execute;

    /// <summary>
    /// Passes a null predicate on, so CanExecute is always true for commands made this way.
    /// </summary>
    public GenericRelayCommand(Action<T> execute) : this(execute, null)
    {
        _execute = execute;
    }

    public GenericRelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        if (execute == null)
            throw new ArgumentNullException(nameof(execute));

        _execute = execute;
        _canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        return _canExecute == null || _canExecute((T)parameter);
    }

    public void Execute(object parameter)
    {
        _execute((T)parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }
}
