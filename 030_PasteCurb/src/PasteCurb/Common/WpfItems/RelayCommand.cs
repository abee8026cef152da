/*
 * Wraps delegates as WPF ICommand objects: Execute passes the parameter to the stored action, and
 * CanExecute returns true when no predicate was given, otherwise the predicate's result.
 * CanExecuteChanged subscriptions go to CommandManager.RequerySuggested, so WPF re-queries these
 * commands on its own schedule.
 */
using System;
using System.Windows.Input;

namespace PasteCurb.Common.WpfItems
{

public class RelayCommand : ICommand
{
    private Action<object> execute;
    private Func<object, bool> canExecute;

    public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
    {
        this.execute = execute;
        this.canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object parameter)
    {
        return canExecute == null || canExecute(parameter);
    }

    public void Execute(object parameter)
    {
        execute(parameter);
    }
}

public class RelayCommand<T> : ICommand
{
    public RelayCommand(Action<T> execute) : this(execute, null)
    {
        execute2 = execute;
    }


    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException("execute");
        }
        execute2 = execute;
        canExecute2 = canExecute;
    }

    public bool CanExecute(object parameter)
    {
        // The parameter is cast to T, so a parameter of another type throws, and so does null when
        // T is a value type.
        return canExecute2 == null || canExecute2((T)parameter);
    }

    public void Execute(object parameter)
    {
        execute2((T)parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    private readonly Predicate<T> canExecute2;
    private readonly Action<T> execute2;
}
}
