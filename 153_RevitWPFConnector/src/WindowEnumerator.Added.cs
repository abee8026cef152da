using System;

// The other half of WindowEnumerator: the callback that EnumWindows calls for each top-level window.
internal static partial class WindowEnumerator
{
    private static bool EnumWindowCallback(IntPtr handle, IntPtr lParam)
    {
        windowHandles.Add(handle);
        return true;
    }
}
