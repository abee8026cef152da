/*
 * Adapts a delegate taking the command parameter, which may be null, to ICommand. CanExecute
 * always returns true and this class never raises CanExecuteChanged, so bound controls stay
 * enabled.
 */
using System;
using System.Windows.Input;

namespace FamilyThumbnail.UI.Base
{
    public class CommandWithParameter : ICommand
    {
        private readonly Action<object> _command;

        public event EventHandler? CanExecuteChanged;

        public CommandWithParameter(Action<object> _command)
        {
            this._command = _command;
        }

        public bool CanExecute(object? _parameter)
        {
            return true;
        }

        public void Execute(object? _parameter)
        {
            _command.Invoke(_parameter);
        }
    }
}
