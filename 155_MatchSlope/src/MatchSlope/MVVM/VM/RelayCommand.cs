/*
 * Provides two ICommand adapters for WPF binding that forward Execute and CanExecute to delegates.
 * The generic form casts the parameter to T. Both tie CanExecuteChanged to
 * CommandManager.RequerySuggested, so WPF re-asks CanExecute on its own input and focus events.
 */
using System;
using System.Windows.Input;
using MatchSlope.Common;
using MatchSlope.MVVM.View;

namespace MatchSlope.MVVM.VM;

/// <summary>
/// Ретранслирующая команда
/// </summary>
public class RelayCommand : ICommand {
 
    private Action<object> executeAction;
    private Func<object, bool> canExecutePredicate;

    public RelayCommand(Action<object> execute, 
                        Func<object, bool> canExecute = null) {
        executeAction = execute;
        canExecutePredicate = canExecute;
    }

    public event EventHandler CanExecuteChanged {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        // With no predicate, the command is always executable.
        return canExecutePredicate == null || canExecutePredicate(parameter);
    }

    public void Execute(object parameter)
    {
        executeAction(parameter);
    }
}

public class RelayCommand<T> : ICommand
{
    private readonly Predicate<T> canExecutePredicate2;
    private readonly Action<T> executeAction2;

    public RelayCommand(Action<T> execute) : this(execute, null)
    {
        executeAction2 = execute;
    }

    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        // Only the generic form rejects a null execute delegate.
        if (execute == null)
            throw new ArgumentNullException("execute");

        executeAction2 = execute;
        canExecutePredicate2 = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        // For a reference type T, a null parameter casts to null; a parameter of another type
        // throws InvalidCastException.
        return canExecutePredicate2 == null || canExecutePredicate2((T)parameter);
    }

    public void Execute(object parameter)
    {
        executeAction2((T)parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }
}
