/*
 * Sets a native window handle as the owner of a WPF window through its interop helper, which it
 * returns.
 */
using System.Windows.Interop;

namespace AI.RevitFloorIsogypsumGenerator.ViewModels
{
    public static class WindowOwnerUtil
    {
        public static WindowInteropHelper BindWithMainWindow(System.Windows.Window window, nint mainWindowHandle)
        {
            return new WindowInteropHelper(window)
            {
                Owner = mainWindowHandle
            };
        }
    }
}
