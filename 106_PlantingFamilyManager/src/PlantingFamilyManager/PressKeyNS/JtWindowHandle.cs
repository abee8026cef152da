using System;
using System.Security.Permissions;
using System.Windows.Forms;


namespace PlantingFamilyManager.PressKeyNS
{
    /*    This class is intended to represent a Win32 window handle as an IWin32Window. 
          It is used to pass a Win32 window handle to some other code that is expecting an IWin32Window. 
    */

    public class JtWindowHandle : IWin32Window
    {
        /// <summary>
        /// Wraps a raw window handle so it can serve as an owner IWin32Window; the handle is stored
        /// as given.
        /// </summary>
        public JtWindowHandle(IntPtr h)
        {
            _hwnd = h;
        }

        public IntPtr Handle => _hwnd;

        private readonly IntPtr _hwnd;
    }
}
