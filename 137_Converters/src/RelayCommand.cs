/*
 * Wraps an action and an optional predicate as a WPF ICommand.
 */
using System;
using System.Windows.Input;

internal sealed class RelayCommand : ICommand
{
    private readonly Action<object> _oAction;
    private readonly Func<object, bool> _canExecute;
    
    public RelayCommand(Action<object> oAction, Func<object, bool> canExecute = null)
    {
        _oAction   = oAction;
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        // Handlers are forwarded to CommandManager.RequerySuggested, so WPF decides when bound
        // controls recheck CanExecute.
        add    { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    /// <summary>
    /// Without a predicate the command is always enabled.
    /// </summary>
    public bool CanExecute(object oParameter) => _canExecute == null || _canExecute(oParameter);

    public void Execute(object parameter)
    {
        _oAction(parameter);
    }
}
