/*
 * Calls EnumWindows with EnumWindowCallback only on the first call. Every call returns the shared
 * windowHandles list without enumerating again.
 */
using System;
using System.Collections.Generic;
using RevitWPFConnector.Common.UITools;

internal static partial class WindowEnumerator
{
    public static List<IntPtr> windowHandles = new List<IntPtr>();
    static bool IsFilled = false;
    public static List<IntPtr> GetWindowHandles()
    {
        if (!IsFilled)
        {
            WinAPIUtils.EnumWindows(EnumWindowCallback, IntPtr.Zero);
            IsFilled = true;
        }
        return windowHandles;
    }
}
