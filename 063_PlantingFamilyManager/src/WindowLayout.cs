/*
 * Keeps an owner window, left and top offsets of 20 and 56, and a cached delegate slot mapping a
 * Revit UIView to a Rectangle.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;

internal static class WindowLayout
{
    private static IWin32Window ownerWindow;
    private static int leftOffset = 20;
    private static int topOffset = 56;

    [Serializable]
    private sealed class ViewRectangleCache
    {
        public static Func<global::Autodesk.Revit.UI.UIView, global::Autodesk.Revit.DB.Rectangle> viewRectangleSelector;
        public static readonly WindowLayout.ViewRectangleCache instance = new WindowLayout.ViewRectangleCache ();
    }
}
