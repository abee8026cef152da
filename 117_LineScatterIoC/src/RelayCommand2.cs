/*
 * Adapts typed delegates to the WPF ICommand interface, casting the untyped command parameter to
 * T0 before each call.
 */
using System;
using System.Windows.Input;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Команда с параметром.
/// </summary>
internal sealed class RelayCommand2<T0> : ICommand
{
    private readonly Predicate<T0> _canExecute;

    private readonly Action<T0> _execute;

    public RelayCommand2(Action<T0> execute)
        : this(execute, null)
    {
        _execute = execute;
    }

    public RelayCommand2(Action<T0> execute, Predicate<T0> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(nameof(execute));
        }

        _execute = execute;
        _canExecute = canExecute;
    }

#pragma warning disable 67
    public event EventHandler CanExecuteChanged
#pragma warning restore 67
    {
        // Handlers are forwarded to CommandManager.RequerySuggested, so WPF asks CanExecute again
        // whenever it suggests a requery.
        add
        {
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    public bool CanExecute(object parameter)
    {
        // With no predicate the command is always enabled; a parameter that cannot be cast to T0
        // makes the cast throw.
        return _canExecute == null || _canExecute((T0)parameter);
    }

    public void Execute(object parameter)
    {
        _execute((T0)parameter);
    }
}
