/*
 * Adapts a typed action and an optional predicate to WPF's ICommand. The object parameter is cast
 * to T0, so a parameter of another type throws.
 */
using System;
using System.Windows.Input;

class RelayCommand2<T0> : ICommand
{
    readonly Predicate<T0> _canExecute;
    readonly Action<T0> _execute;

    public RelayCommand2(Action<T0> execute) : this(execute, null)
    {
        _execute = execute;
    }

    public RelayCommand2(Action<T0> execute, Predicate<T0> canExecute)
    {
        if (execute == null)
            throw new ArgumentNullException("execute");
        _execute = execute;
        _canExecute = canExecute;
    }
    public event EventHandler CanExecuteChanged
    {
        // Enablement is requeried whenever WPF's CommandManager raises RequerySuggested, not on
        // demand.
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }
    
    public bool CanExecute(object parameter)
    {
        // With no predicate the command is always enabled.
        return _canExecute == null || _canExecute((T0) parameter);
    }

    public void Execute(object parameter)
    {
        _execute((T0) parameter);
    }
}
