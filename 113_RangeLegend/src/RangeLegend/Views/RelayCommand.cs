using System;
using System.Windows.Input;

namespace RangeLegend.Views
{
	/// <summary>
	/// A command that runs the given action with the command parameter, whatever its type; it can
	/// always run.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private readonly Action<object> _execute;

		public event EventHandler CanExecuteChanged {
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public RelayCommand(Action<object> execute)
		{
			_execute = execute ?? throw new ArgumentNullException(nameof(execute));
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}
}
