/*
 * Adapts a parameterless delegate to ICommand and ignores the command parameter. CanExecute always
 * returns true and CanExecuteChanged is never raised, so bound controls stay enabled.
 */
using System;
using System.Windows.Input;

namespace FamilyThumbnail.UI.Base
{
    public class VoidCommand : ICommand
    {
        private readonly Action _command;

        public event EventHandler? CanExecuteChanged;

        public VoidCommand(Action command)
        {
            this._command = command;
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public void Execute(object? parameter)
        {
            _command.Invoke();
        }
    }
}
