/*
 * Wraps a parameterless action as a WPF command whose executability is fixed at construction; the
 * command parameter is ignored.
 */
using System;
using System.Windows.Input;

namespace ImportList.UI.Views.DataBaseView.ViewModels.Common;

public class RelayCommand : ICommand
{
    private Action action;
    bool canExecute;
    public RelayCommand(Action action, bool canExecute)
    {
        this.action = action;
        this.canExecute = canExecute;
    }

    /// <summary>
    /// Nothing in this class raises this event.
    /// </summary>
    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => canExecute;

    public void Execute(object? parameter) => action();
}
