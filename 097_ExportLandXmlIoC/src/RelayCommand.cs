/*
 * Typed WPF command: the binding's parameter is cast to T before it reaches the action or
 * predicate, a null action is rejected at construction, and requery notices come from
 * CommandManager.
 */
namespace ExportLandXmlIoC; // the export's own command: other parts hold global classes of the same name

using System;
using System.Windows.Input;

internal sealed class RelayCommand<T> : ICommand
{
    private readonly Predicate<T> _canExecute;
    private readonly Action<T> _execute;

    public RelayCommand(Action<T> execute) : this(execute, null)
    {
    }

    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        _execute = execute;
        _canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        // The cast throws InvalidCastException when a binding passes a parameter of another type;
        // when T is a reference type, null passes through.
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
