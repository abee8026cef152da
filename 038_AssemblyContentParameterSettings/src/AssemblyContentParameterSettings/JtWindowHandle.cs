namespace AssemblyContentParameterSettings
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Wrapper to provide IWin32Window handler.
    /// </summary>
    public class JtWindowHandle : IWin32Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JtWindowHandle"/> class.
        /// </summary>
        /// <param name="h">Type parameter. Contains current window handler.</param>
        public JtWindowHandle(IntPtr h)
        {
            // The handle is only wrapped and never owned or released, so the window must outlive
            // this object.
            this.m_hWnd = h;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IntPtr m_hWnd;

        /// <summary>
        /// Gets the handle (HWND) of the window represented by
        /// the implementor.
        /// </summary>
        public IntPtr Handle => this.m_hWnd;
    }
}
