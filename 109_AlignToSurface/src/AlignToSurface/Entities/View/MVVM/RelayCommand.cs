using System;
using System.Windows.Input;

namespace AlignToSurface.Entities.View.MVVM;
/// <summary>
/// Command that forwards to delegates. A null canExecute means the command is always enabled.
/// </summary>
public class RelayCommand : ICommand
{
    #region Fields
    private Action<object> executeAction;
    private Func<object, bool> canExecuteFunc;
    #endregion // Fields
    #region Constructors
    public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
    {
        this.executeAction = execute;
        this.canExecuteFunc = canExecute;
    }
    #endregion // Constructors
    #region ICommand Members
    /// <summary>
    /// Tied to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on its own input
    /// events without raising the event by hand.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object parameter)
    {
        return canExecuteFunc == null ? true : canExecuteFunc(parameter);
    }

    public void Execute(object parameter)
    {
        executeAction(parameter);
    }
    #endregion // ICommand Members
}

/// <summary>
/// A command whose sole purpose is to relay its functionality to other objects by invoking delegates.
/// The default return value for the CanExecute method is 'true'.
/// </summary>
public class RelayCommand<T> : ICommand
{
    #region Fields

    readonly Predicate<T> canExecutePredicate;
    readonly Action<T> executeAction2;

    #endregion // Fields

    #region Constructors

    /// <summary>
    /// Creates a new command that can always execute.
    /// </summary>
    /// <param name="execute">The execution logic.</param>
    public RelayCommand(Action<T> execute) : this(execute, null)
    {
        executeAction2 = execute;
    }

    /// <summary>
    /// Creates a new command.
    /// </summary>
    /// <param name="execute">The execution logic.</param>
    /// <param name="canExecute">The execution status logic.</param>
    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
        // Execute must be supplied. canExecute may be null.
        if (execute == null)
            throw new ArgumentNullException("execute");

        executeAction2 = execute;
        canExecutePredicate = canExecute;
    }
    #endregion // Constructors

    #region ICommand Members

    public bool CanExecute(object parameter)
    {
        // The parameter is cast to T, so a parameter of another type throws InvalidCastException,
        // and null with a value-type T throws as well.
        return canExecutePredicate == null ? true : canExecutePredicate((T)parameter);
    }

    public void Execute(object parameter)
    {
        executeAction2((T)parameter);
    }

    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }
    #endregion // ICommand Members
}
