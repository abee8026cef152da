/*
 * Code-behind for the selection window. It marks the window active in CurrentState while open and
 * lets it be dragged with the left mouse button. On close it clears that flag, records a cancel as
 * the Esc sender, sends Esc and detaches the view model.
 */
using System.Windows;
using System.Windows.Input;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.WpfItems;

namespace PasteCurb.Entities.SelectionWindowNS.MainWindow.View
{
    public partial class SelectWindow : ICloseable
    {
        public SelectWindow()
        {
            InitializeComponent();
            CurrentState.IsWindowActive = true;
        }

        /// <summary>
        /// DragMove works only while the left button is down, hence the button check.
        /// </summary>
        private void MoveArea(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Called on close window.
        /// To be sure about disposing all events in ViewModel. 
        /// </summary>
        private void WindowOnClosed(object sender, System.EventArgs e)
        {
            CurrentState.IsWindowActive = false;
            CurrentState.EscSender = Common.Enumerations.EscSender.Cancel;
            Common.PressKeyNS.PressKey.Esc();
            DataContext = null;
        }
    }
}
