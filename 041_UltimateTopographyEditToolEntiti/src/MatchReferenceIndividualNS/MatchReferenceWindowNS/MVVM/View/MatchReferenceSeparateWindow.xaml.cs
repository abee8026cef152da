/*
 * Code-behind for a WPF window that can be dragged by its body with the left mouse button and that
 * gives up keyboard focus when the mouse leaves it. On close, it writes the outcome into the
 * shared current state and then sends an Esc key press. It implements ICloseable so that callers
 * can close it through that interface.
 */
using System.Windows;
using System.Windows.Input;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS.MVVM.View
{
    public partial class MatchReferenceSeparateWindow : System.Windows.Window, ICloseable
    {
        public MatchReferenceSeparateWindow()
        {
            InitializeComponent();
        }

        private void MatchReferenceSeparateWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();

        }

        private void MatchReferenceSeparateWindow_OnClosed(object sender, System.EventArgs e)
        {
            var currentState = IoCContainer.ResolveMain<ICurrentState>();
            
            currentState.IsMainWindowActive = false;
            
            // Any post action other than Apply becomes Cancellation, so closing by any other route
            // counts as cancelling.
            if (!currentState.PostAction.Equals(PostAction.Apply))
            {
                currentState.PostAction = PostAction.Cancellation;
            }
                
            // The state is updated before the Esc press, so the new values are already in place
            // when the key is handled.
            IoCContainer.ResolveMain<IPressKey>().Esc();
        }

        private void MatchReferenceSeparateWindow_OnMouseLeave(object sender, MouseEventArgs e)
        {
            var window = sender as Window;
            if (window is null)
                return;

            // Focus is moved only when keyboard focus is inside this window. It is moved back to
            // the previous element in the traversal order.
            if (!window.IsKeyboardFocusWithin)
                return;

            if (window != null)
                window.MoveFocus(
                    new TraversalRequest(
                        FocusNavigationDirection.Previous));
        }

        void ICloseable.Close()
        {
            base.Close();
        }
    }
}
