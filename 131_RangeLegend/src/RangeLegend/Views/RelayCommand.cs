/*
 * Wraps an execute delegate and an optional predicate as a WPF ICommand. Both interface methods
 * cast the object parameter to T before calling the stored delegate.
 */
using System;
using System.Windows.Input;

namespace RangeLegend.Views
{
	public class RelayCommand<T> : ICommand
	{
		private readonly Predicate<T> _canExecute;
		private readonly Action<T> _execute;

		public event EventHandler CanExecuteChanged {
			// Handlers go to CommandManager.RequerySuggested, so WPF re-queries CanExecute on its
			// own triggers.
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public RelayCommand(Action<T> execute) : this(execute, null)
		{
			_execute = execute;
		}
		public RelayCommand(Action<T> execute, Predicate<T> canExecute)
		{
			if (execute == null) throw new ArgumentNullException(nameof(execute));

			_execute = execute;
			_canExecute = canExecute;
		}
		public bool CanExecute(object parameter)
		{
			// With no predicate the command is always executable; a parameter not convertible to T
			// makes the cast throw.
			return _canExecute == null || _canExecute((T)parameter);
		}
		public void Execute(object parameter)
		{
			_execute((T)parameter);
		}
	}
}
