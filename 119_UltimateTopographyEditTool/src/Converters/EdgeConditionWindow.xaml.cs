/*
 * Shows a modeless type-properties dialog for a TypePropertiesViewModel and collects two sets of
 * callbacks through IActionQueue2. Enqueue stores the model and shows the window, and
 * Window_Loaded then binds it as the DataContext, so the model must be set before showing. Actions
 * from EnqueueAction run on every Apply click. Actions from RunAction run when the window closes,
 * after OK or Cancel has set IsSucceed.
 */
using UltimateTopographyEditTool.GlobalNS;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.CurvedEdgeConditionWPF;

namespace Converters {
    internal sealed partial class EdgeConditionWindow : System.Windows.Window, IActionQueue2 {

        /// <summary>
        /// Win32 index of the window style value, followed by the style bits for the maximize and
        /// minimize boxes that HideMinMaxButtons clears.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        private TypePropertiesViewModel viewModel_;
        private IntPtr hwnd_;
        /// <summary>
        /// Multicast delegates: apply_ fires on each Apply click and close_ on each Closing event;
        /// either is null while nothing is subscribed, hence the ?.Invoke calls.
        /// </summary>
        private Action apply_;
        private Action close_;

        public void EnqueueAction( Action action ) {
            apply_ += action;
        }

        public void RemoveEnqueuedAction( Action action ) {
            apply_ -= action;
        }

        public void RunAction( Action action ) {
            close_ += action;
        }

        public void CancelAction( Action action ) {
            close_ -= action;
        }

        public TypePropertiesViewModel Dequeue() {
            return viewModel_;
        }

        public void Enqueue( TypePropertiesViewModel value ) {
            viewModel_ = value;
            Show();
        }

        /// <summary>
        /// Bind the view model when the window is loaded
        /// </summary>
        private void Window_Loaded( object sender, System.Windows.RoutedEventArgs e ) {
            DataContext = viewModel_;
        }

        #region <<Window events>>

        /// <summary>
        /// Notify the close callbacks when the window is closing.
        /// </summary>
        private void Window_Closing( object sender, CancelEventArgs e ) {
            // Closing is raised for OK, Cancel and the title-bar close alike; in the last case
            // IsSucceed keeps whatever value it already had.
            close_?.Invoke();
        }

        #endregion

        private void ApplyBtn_Click( object sender, System.Windows.RoutedEventArgs e ) {
            apply_?.Invoke();
        }

        private void okBtn_Click( object sender, System.Windows.RoutedEventArgs e ) {
            viewModel_.IsSucceed = true;
            Close();
        }

        private void cancelBtn_Click( object sender, System.Windows.RoutedEventArgs e ) {
            viewModel_.IsSucceed = false;
            Close();
        }
        private void ShowCurvedEdgeConditionForm( object sender, System.Windows.RoutedEventArgs e ) {
            CurvedEdgeConditionForm form = new CurvedEdgeConditionForm( viewModel_.CurveEdgeCondition );
            var result = form.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true copies the angle from the
            // form's Tag, so any other outcome leaves CurveEdgeCondition unchanged.
            if (result != null && (bool)result) {
                int curveAngle = (int)form.Tag;
                viewModel_.CurveEdgeCondition = curveAngle;
            }
        }


        private void SlopTypeComboBox_TextChanged( object sender, System.Windows.Controls.TextChangedEventArgs e ) {
        }

        /// <summary>
        /// hide the minimize and maximize buttons
        /// </summary>
        private void Window_SourceInitialized( object sender, EventArgs e ) {
            // The HWND exists only from SourceInitialized on; before that the helper yields
            // IntPtr.Zero, which HideMinMaxButtons checks for.
            hwnd_ = new System.Windows.Interop.WindowInteropHelper( this ).Handle;
            HideMinMaxButtons();
        }

        #region Window styles
        [DllImport( "user32.dll" )]
        private static extern int GetWindowLong( IntPtr hWnd, int nIndex );

        [DllImport( "user32.dll" )]
        static extern int SetWindowLong( IntPtr hWnd, int nIndex, int dwNewLong );

        protected void HideMinMaxButtons() {
            if (hwnd_ != IntPtr.Zero) {
                int style = GetWindowLong( hwnd_, GWL_STYLE );
                // Masks out just the two box bits and keeps every other style bit, so a style of
                // 0x30000 plus other flags is left with only the other flags.
                SetWindowLong( hwnd_, GWL_STYLE, style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX );
            }
        }

        #endregion
    }
}
