/*
 * Code-behind for a borderless match-reference window that the user can drag with the left mouse
 * button. When it closes, it updates the shared current state and sends an Esc key press. It can
 * also be closed through ICloseable.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Input;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS.MVVM.View
{
    /// <summary>
    /// Lógica de interacción para MatchReferenceSeparateWindow.xaml
    /// </summary>
    public partial class MatchReferenceSeparateWindow : ICloseable
    {
        #region Constructors

        public MatchReferenceSeparateWindow()
        {
            // The created object is thrown away. Its only effect is to make the runtime load the
            // Microsoft.Xaml.Behaviors assembly before InitializeComponent parses the XAML.
            new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }

        #endregion

        #region Ui events

        private void MatchReferenceSeparateWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void MatchReferenceSeparateWindow_OnClosed(object sender, EventArgs e)
        {

            // This undoes the inactive flag that MatchReferenceWindow.Show sets. Any PostAction
            // other than NoSpecial is kept for later code to act on.
            var currentState = IoCContainer.ResolveMain<ICurrentState>();

            currentState.IsMainWindowActive = true;
            
            var postAction = currentState.PostAction;

            if (postAction.Equals(PostAction.NoSpecial))
                currentState.PostAction = PostAction.Undefined;

            // The Esc press is sent only after the state has been updated.
            var pressKey = IoCContainer.ResolveMain<IPressKey>();
            pressKey.Esc();
        }

        private void MatchReferenceSeparateWindow_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is not Window currentInputWindow) return;

            // When the mouse leaves while keyboard focus is inside, focus is moved to the window's
            // first tab stop.
            if (!currentInputWindow.IsKeyboardFocusWithin) return;

            currentInputWindow.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        #endregion

        /// <summary>
        /// Explicit implementation, so callers holding an ICloseable can close the window.
        /// </summary>
        void ICloseable.Close()
        {
            Close();
        }
    }
}
