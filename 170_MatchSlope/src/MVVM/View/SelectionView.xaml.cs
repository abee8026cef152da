/*
 * Code-behind for a selection window that the user can drag with the left mouse button. It keeps
 * the shared CurrentState.IsWindowActive flag true while the window exists. On closing it clears
 * that flag. If the recorded Escape source is still User, it relabels the source as Close and then
 * sends a simulated Escape key press.
 */
using MatchSlope.Common;
using System.Windows;
using System.Windows.Input;

namespace MatchSlope.MVVM.View
{
  /// <summary>
  /// Interaction logic for SelectionView.xaml
  /// </summary>
  public partial class SelectionView : ICloseable
  {
    public SelectionView()
    {

#pragma warning disable CS0618 // Тип или член устарел
      // Set before InitializeComponent, so the flag is already true while the XAML is being
      // loaded.
      CurrentState.IsWindowActive = true;
#pragma warning restore CS0618 // Тип или член устарел

      InitializeComponent();
    }

    private void WindowMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Left)
      {
        // DragMove needs the left button to be held down, which the check above guarantees.
        DragMove();
      }
    }

    private void ClosingWindow(object sender, System.EventArgs e)
    {
#pragma warning disable CS0618 // Тип или член устарел
      CurrentState.IsWindowActive = false;
#pragma warning restore CS0618 // Тип или член устарел

#pragma warning disable CS0618 // Тип или член устарел
      // Only a User source leads to the simulated Escape. The source is switched to Close first,
      // so whatever reads CurrentState.EscSender after the key press sees Close.
      if (CurrentState.EscSender.Equals(EscSender.User))
#pragma warning restore CS0618 // Тип или член устарел
      {
#pragma warning disable CS0618 // Тип или член устарел
        CurrentState.EscSender = EscSender.Close;
#pragma warning restore CS0618 // Тип или член устарел
        PressKey.Esc();
      }
    }
  }
}
