/*
 * Typed WPF ICommand that casts the command parameter to T before passing it to the execute
 * delegate and the optional can-execute predicate, with CanExecuteChanged routed through
 * CommandManager.RequerySuggested.
 */
namespace AlignToSurface.Entities.View.MVVM
{
    using System;
    using System.Windows.Input;

public class RelayCommand<T> : ICommand
{
  private readonly Predicate<T> canExecuteDelegate;
  private readonly Action<T> executeDelegate;

  public RelayCommand(Action<T> execute)
    : this(execute, null)
  {
    this.executeDelegate = execute;
  }

  public RelayCommand(Action<T> execute, Predicate<T> canExecute)
  {
    this.executeDelegate = execute != null ? execute : throw new ArgumentNullException(nameof (execute));
    this.canExecuteDelegate = canExecute;
  }

  /// <summary>
  /// The cast throws InvalidCastException when the parameter is not a T, and a null parameter
  /// cannot be cast when T is a value type.
  /// </summary>
  public bool CanExecute(object parameter) => this.canExecuteDelegate == null || this.canExecuteDelegate((T) parameter);

  public void Execute(object parameter) => this.executeDelegate((T) parameter);

  public event EventHandler CanExecuteChanged
  {
    add => CommandManager.RequerySuggested += value;
    remove => CommandManager.RequerySuggested -= value;
  }
}
}
