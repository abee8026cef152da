/*
 * Code-behind for the main WPF window. It removes the title-bar minimize and maximize buttons
 * through Win32 style calls once a window handle exists. It refuses user-initiated closing and
 * routes that to the view model's cleanup and cancel command. Only RequestClose actually closes
 * the window.
 */
using EnvironmentTextBox;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace SoftscapeArea
{
    public partial class SoftscapeView : Window
    {
        /// <summary>
        /// Stays zero until the source is initialized, and the style change is skipped while it is
        /// zero.
        /// </summary>
        private IntPtr _hwnd;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public SoftscapeView()
        {
            _ = EnvTextBox.UnitTypeProperty; // Allows this dll to appear in dependencies.

            InitializeComponent();

            Icon = (ImageSource)MultiLan.ResourceConfigurator.Icon;

            Closing += OnClose;
        }

        private void OnSourceInitialized(object? sender, EventArgs e)
        {
            _hwnd = new WindowInteropHelper(this).Handle;

            HideMinimizeAndMaximizeButtons();
        }

        protected void HideMinimizeAndMaximizeButtons()
        {
            if (_hwnd != IntPtr.Zero)
            {
                // Removes the minimize and maximize boxes from the window style.
                int windowStyle = GetWindowLong(_hwnd, -16);
                // Only two bits are cleared from the style value read at index -16; all other bits
                // are written back unchanged.
                _ = SetWindowLong(_hwnd, -16, windowStyle & ~0x10000 & ~0x20000);
            }
        }

        bool _allowClose = false;

        /// <summary>
        /// Setting the flag before Close lets OnClose pass the close through instead of cancelling
        /// it.
        /// </summary>
        internal void RequestClose()
        {
            _allowClose = true;
            Close();
        }

        // Don't allow the window to close unless closing was requested.
        private void OnClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_allowClose)
                return;

            // Cancels non-closing form.
            e.Cancel = true;

            // Cleanup runs before the cancel command; if the data context is not a
            // SoftscapeViewModel, the close is still cancelled and nothing else happens.
            SoftscapeArea.View.ViewModels.SoftscapeViewModel? wpfContext = this.DataContext as SoftscapeArea.View.ViewModels.SoftscapeViewModel;
            if (wpfContext != null)
            {
                wpfContext.Cleanup();
                wpfContext.CancelCommand.Execute(null);
            }
        }

        private void OnLeftPanelScrollViewer_SelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            var listView = sender as ListView;
            // Scrolling happens only when there is a selection, so clearing the selection leaves
            // the scroll position alone.
            if (listView?.SelectedItem != null)
            {
                listView.ScrollIntoView(listView.SelectedItem);
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // Mouse capture is released whenever the pointer leaves the window.
            NativeMethods.ReleaseCapture();
        }
    }
}
