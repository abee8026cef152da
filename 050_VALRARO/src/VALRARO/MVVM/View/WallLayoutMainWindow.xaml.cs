/*
 * A WPF window that removes the minimize and maximize buttons from its own title bar by editing
 * its native window style through user32. The constructor touches EnvTextBox before the XAML loads
 * and applies the shared icon. The native handle only exists after the source-initialized handler
 * has stored it. HideMinimizeAndMaximizeButtons depends on that handle and does nothing before it
 * is set.
 */
using System;
using System.Windows;
using VALRARO.MVVM.VM;
using EnvironmentTextBox;
using Autodesk.Revit.DB;
using MultiLan;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace VALRARO.MVVM.View
{
    /// <summary>
    /// Логика взаимодействия для WallLayoutMainWindow.xaml
    /// </summary>
    public partial class WallLayoutMainWindow : Window, ICloseable
    {
        #region Window Buttons Hide

        // Import the required functions from user32.dll
        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// Stays IntPtr.Zero until the source-initialized handler runs.
        /// </summary>
        private IntPtr windowHandle;

        #endregion

        public WallLayoutMainWindow()
        {
            var unit = EnvTextBox.UnitTypeProperty; //Инициализация для EnvTextBox
            InitializeComponent();
            this.Icon = ResourceConfigurator.Icon;
        }

        private void WallLayoutMainWindow_OnSourceInitialized(object sender, EventArgs e)
        {
            // WindowInteropHelper.Handle is non-zero only once the native window exists, so it is
            // read here rather than in the constructor.
            windowHandle = new WindowInteropHelper(this).Handle;
            HideMinimizeAndMaximizeButtons();
        }

        protected void HideMinimizeAndMaximizeButtons()
        {
            // The current style is read and only the two button bits are cleared, so every other
            // style bit is kept.
            if (windowHandle != IntPtr.Zero)
            {
                // Set the window style to remove the minimize and maximize buttons
                SetWindowLong(windowHandle, -16, GetWindowLong(windowHandle, -16) & ~0x10000 & ~0x20000);
            }
        }
    }
}
