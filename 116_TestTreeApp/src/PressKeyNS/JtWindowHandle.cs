namespace TestTreeApp.PressKeyNS
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Wraps a native window handle (the host's main window) as a Windows Forms owner.
    /// </summary>
    public class JtWindowHandle : IWin32Window
    {
        private readonly IntPtr hWnd;

        public JtWindowHandle(IntPtr h)
        {
            this.hWnd = h;
        }

        public IntPtr Handle => this.hWnd;
    }
}
