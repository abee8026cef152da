/*
 * Wraps a raw native window handle in IWin32Window so it can be passed wherever Windows Forms
 * expects an owner window.
 */
using System;
using System.Windows.Forms;

namespace PlantingFamilyManager.PressKeyNS
{
   public class JtWindowHandle : IWin32Window
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IntPtr _hwnd;

        public JtWindowHandle(IntPtr h)
        {
            this._hwnd = h;
        }

        public IntPtr Handle
        {
            get
            {
                return this._hwnd;
            }
        }
    }
}
