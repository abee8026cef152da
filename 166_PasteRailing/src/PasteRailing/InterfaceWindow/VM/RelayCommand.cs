/*
 * Two ICommand classes that forward Execute and CanExecute to delegates given in the constructor:
 * one passes the parameter as object, and the generic one casts it to T. Both route
 * CanExecuteChanged to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its own
 * input events and the command never raises the event itself. A missing predicate means the
 * command can always execute.
 */
using System;
using System.Windows.Input;

namespace PasteRailing.InterfaceWindow.VM;

public class RelayCommand : ICommand
{
    private readonly Action<object> execute;
    private readonly Func<object, bool> canExecute;
    
    public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
    {
        this.execute = execute;
        this.canExecute = canExecute;
    }

    #region ICommand implementation

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        bool res = canExecute == null || canExecute(parameter);
        return res;
    }

    public void Execute(object parameter)
    {
        execute(parameter);
    }

    #endregion
}

public class RelayCommand<T> : ICommand
{
    #region Fields

    private readonly Predicate<T> canExecute2;
    private readonly Action<T> execute2;

    #endregion

    #region Constructors

    /// <summary>
    /// The chained constructor throws on a null action before this body runs; the assignment here
    /// repeats what it already set.
    /// </summary>
    public RelayCommand(Action<T> execute) : this(execute, null)
    {
        execute2 = execute;
    }

    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        if (execute == null) throw new ArgumentNullException("execute");

        execute2 = execute;
        canExecute2 = canExecute;
    }

    #endregion

    #region ICommand Members

    public bool CanExecute(object parameter)
    {
        // The cast throws InvalidCastException when the parameter is not a T, and throws for a
        // null parameter when T is a value type.
        bool res = canExecute2 == null ? true : canExecute2((T)parameter);
        return res;
    }

    public void Execute(object parameter)
    {
        execute2((T)parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    #endregion
}
