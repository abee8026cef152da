namespace AssemblyContentParameterSettings.Handlers
{
    using System.Windows.Forms;

    /// <summary>
    /// Keeps the host's main window (wrapped by <see cref="JtWindowHandle"/>) for the add-in's windows.
    /// </summary>
    public static class WindowHandler
    {
        private static IWin32Window win32Window;

        /// <summary>
        /// Forgets the kept window, so a new run starts without the previous one's handle.
        /// </summary>
        public static void ResetWin32Window()
        {
            win32Window = null;
        }
    }
}
