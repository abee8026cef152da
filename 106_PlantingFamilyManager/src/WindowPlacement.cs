/*
 * Positions the tool's WPF windows relative to Revit's main window. GetWindowPosition takes the
 * main window's top-left corner, moves it right by an offset and down by the ribbon height plus an
 * offset, and scales by the screen factor. When that spot is on or near an open view, it falls
 * back to the scaled corner. SetOwner and the Escape helpers address the same main window.
 */
namespace PlantingFamilyManager; // the tool's own window placement: other parts hold global classes of the same name
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Windows;
using System.Drawing;
using Autodesk.Revit.DB.Electrical;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;

internal static partial class WindowPlacement
{
    /// <summary>
    /// Set by Initialize and nulled by ClearOwner; SendEscape dereferences it, so it must run
    /// between those two calls.
    /// </summary>
    private static System.Windows.Forms.IWin32Window applicationWindow;

    /// <summary>
    /// Both offsets are in unscaled units: they are multiplied by the scale factor before being
    /// added, and the vertical one is added to the ribbon height first.
    /// </summary>
    private static int horizontalOffset = 20;

    private static int verticalOffset = 56;

    public static void Initialize()
    {
        WindowPlacement.applicationWindow = new PlantingFamilyManager.PressKeyNS.JtWindowHandle(Autodesk.Windows.ComponentManager.ApplicationWindow);
    }

    public static void FocusApplication()
    {
        IntPtr applicationWindow = Autodesk.Windows.ComponentManager.ApplicationWindow;
        PlantingFamilyManager.PressKeyNS.PressKey.SetForegroundWindow(applicationWindow);
    }

    public static void PostEscape()
    {
        // Uses the current main window handle on each call, unlike SendEscape, which uses the
        // handle cached at Initialize.
        PlantingFamilyManager.PressKeyNS.PressKey.PostMessage(Autodesk.Windows.ComponentManager.ApplicationWindow, 256U, 27U, 0U);
    }

    public static void SendEscape()
    {
        PlantingFamilyManager.PressKeyNS.PressKey.SendMessage(WindowPlacement.applicationWindow.Handle, 256U, 27U, 0U);
    }

    public static void SetOwner(System.Windows.Window a)
    {
        WindowInteropHelper windowInteropHelper = new WindowInteropHelper(a);
        try
        {
            windowInteropHelper.Owner = Autodesk.Windows.ComponentManager.ApplicationWindow;
        }
        catch (Exception ex)
        {
            // Fallback when the main handle cannot be set: takes the main window of the first
            // process found under a name from StringLookup.
            System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName(StringLookup.ke(726355217));
            windowInteropHelper.Owner = processesByName[0].MainWindowHandle;
        }
    }

    public static void PositionWindow(System.Windows.Window a, Autodesk.Revit.UI.UIApplication e)
    {
        System.Drawing.Point point = WindowPlacement.GetWindowPosition(e);
        a.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
        a.Top = point.Y - 10;
        a.Left = point.X;
    }

    /// <summary>
    /// Example: origin (100, 50), scale 1.5 and ribbon 120 give the scaled corner (66, 33). The
    /// offset point is (100+30, 50+(120+56)*1.5) = (130, 314), which scales to (86, 209). If that
    /// lies within an open view grown by 45 on each side, (66, 33) is returned, else (86, 209), and
    /// PositionWindow then sets Top 199, Left 86.
    /// </summary>
    public static System.Drawing.Point GetWindowPosition(Autodesk.Revit.UI.UIApplication a)
    {
        System.Drawing.Point point = WindowPlacement.GetMainWindowOrigin(a);
        // The scale is picked from the unscaled origin, which is also the point tested against the
        // screen bounds.
        double num = WindowPlacement.GetScaleAt(point, a);
        System.Drawing.Point point2 = WindowPlacement.ScalePoint(point, num);
        double num2 = WindowPlacement.GetRibbonHeight();
        num2 = num2 + verticalOffset;
        num2 *= num;
        System.Drawing.Point point3 = new System.Drawing.Point(point.X + (int)(horizontalOffset * num), point.Y + (int)num2);
        System.Drawing.Point point4 = WindowPlacement.ScalePoint(point3, num);
        System.Drawing.Point result = WindowPlacement.IsOverOpenView(a, point4, num) ? point2 : point4;
        return result;
    }

    private static System.Drawing.Point GetMainWindowOrigin(Autodesk.Revit.UI.UIApplication a)
    {
        Autodesk.Revit.DB.Rectangle mainWindowExtents = a.MainWindowExtents;
        double top = mainWindowExtents.Top;
        double left = mainWindowExtents.Left;
        System.Drawing.Point result = new System.Drawing.Point((int)left, (int)top);
        return result;
    }

    public static double GetScaleAt(System.Drawing.Point a, Autodesk.Revit.UI.UIApplication e)
    {
        System.Windows.Forms.Screen screen = WindowPlacement.GetScreen(e);
        System.Drawing.Rectangle rectangle = screen.Bounds;
        rectangle.Inflate(15, 15);
        // The screen comes from the application window, not from the point; its bounds grow 15 on
        // each side, so an origin up to 15 outside still picks GetScale over GetAngScale.
        double result = WindowPlacement.ContainsPoint(rectangle, a) ? EnvironmentTextBox.ScreenExtensions.GetScale(screen) : EnvironmentTextBox.ScreenExtensions.GetAngScale(screen);
        return result;
    }

    private static System.Windows.Forms.Screen GetScreen(Autodesk.Revit.UI.UIApplication a)
    {
        System.Windows.Forms.Screen result = WindowPlacement.GetApplicationScreen(a);
        return result;
    }

    private static System.Windows.Forms.Screen GetApplicationScreen(Autodesk.Revit.UI.UIApplication a)
    {
        System.Windows.Forms.Screen result;
        try
        {
            result = System.Windows.Forms.Screen.FromHandle(Autodesk.Windows.ComponentManager.ApplicationWindow);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName(StringLookup.ke(726355217));
            result = System.Windows.Forms.Screen.FromHandle(processesByName[0].MainWindowHandle);
        }
        return result;
    }

    public static System.Drawing.Point ScalePoint(System.Drawing.Point a, double e)
    {
        System.Drawing.Point result = new System.Drawing.Point((int)(a.X / e), (int)(a.Y / e));
        return result;
    }

    private static double GetRibbonHeight()
    {
        // Reads the active tab's ribbon control height in the ribbon's own units, which
        // GetWindowPosition adds before scaling.
        Autodesk.Windows.RibbonTab activeTab = Autodesk.Windows.ComponentManager.Ribbon.ActiveTab;
        Autodesk.Windows.RibbonControl ribbonControl = activeTab.RibbonControl;
        double actualHeight = ribbonControl.ActualHeight;
        return actualHeight;
    }

    private static bool IsOverOpenView(Autodesk.Revit.UI.UIApplication a, System.Drawing.Point e, double h)
    {
        // Each open view's rectangle is brought into the same scaled units as the tested point by
        // dividing by h.
        foreach (Autodesk.Revit.DB.Rectangle rectangle in 
                 a.ActiveUIDocument.GetOpenUIViews().Select(WindowPlacement.ViewRectangleCache.Selector ?? (WindowPlacement.ViewRectangleCache.Selector = new Func<Autodesk.Revit.UI.UIView, Autodesk.Revit.DB.Rectangle>(WindowPlacement.ViewRectangleCache.Instance.SelectRectangle))))
        {
            System.Drawing.Rectangle rectangle2 = new System.Drawing.Rectangle(
                (int)(rectangle.Left / h), (int)(rectangle.Top / h),
                (int)((rectangle.Right - rectangle.Left) / h),
                (int)((rectangle.Bottom - rectangle.Top) / h));
            // Inflate grows each side, so width and height gain 60 times h in all; a point within
            // 30 times h of a view counts as over it.
            rectangle2.Inflate((int)(30.0 * h), (int)(30.0 * h));
            bool flag = rectangle2.Contains(e);
            if (flag)
            {
                return true;
            }
        }

        return false;
    }

    private static bool ContainsPoint(System.Drawing.Rectangle a, System.Drawing.Point e)
    {
        bool result = a.Contains(e);
        return result;
    }

    public static void ClearOwner()
    {
        WindowPlacement.applicationWindow = null;
    }

    [Serializable]
    private sealed partial class ViewRectangleCache
    {
        public static readonly WindowPlacement.ViewRectangleCache Instance = new WindowPlacement.ViewRectangleCache();

        public static Func<Autodesk.Revit.UI.UIView, Autodesk.Revit.DB.Rectangle> Selector;
    }
}
