/*
 * Computes a screen position for tool windows just below Revit's ribbon, near the main window's
 * top-left corner. It can also make a WPF window owned by Revit, or show an empty WinForms dialog
 * at that position. The offset is the ribbon height plus a fixed top margin, with a left margin
 * beside it. Both are multiplied by the scale of the screen Revit is on, and the whole point is
 * then divided by that same scale.
 */
using NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS;
using Autodesk.Revit.UI;
using System.Drawing;
using System.Windows.Forms;

internal sealed class WindowLocator : IWindowLocationProvider
{
    private static int _distanceFromLeft = 20;
    private static int _distanceFromTop = 56;

    public Point GetLocationPoint(UIApplication uiApp)
    {
        var unscaledLocationPoint = GetFirstLocationPoint(uiApp);

        var screenScale = GetScreenScale(unscaledLocationPoint, uiApp);

        var ribbonPaneHeight = GetRibbonPaneHeight();

        ribbonPaneHeight += _distanceFromTop;
        ribbonPaneHeight *= screenScale;
        var scaledLocationPoint = new Point(unscaledLocationPoint.X + (int)(_distanceFromLeft * screenScale),
            unscaledLocationPoint.Y + (int)ribbonPaneHeight);
        // Example: window corner (0,0), ribbon 100, scale 1.5. The height offset is (100+56)*1.5 =
        // 234, giving the point (30,234), which divides back to (20,156).
        var secondLocationPoint = ScalePoint(scaledLocationPoint, screenScale);


        return secondLocationPoint;
    }

    public void SetRevitAsFather(System.Windows.Window targetWindow, UIApplication uiApp)
    {
        var windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(targetWindow);
        // Setting Owner to Revit's main window handle ties the WPF window to Revit's window.
        windowInteropHelper.Owner = uiApp.MainWindowHandle;
    }

    private double GetScreenScale(Point locationPoint, UIApplication uiApp)
    {
        var screen = GetCurrentScreen(uiApp);
        var screenRectangle = screen.Bounds;
        // The screen bounds grow by 15 pixels on each side, so a corner slightly outside still
        // counts as on this screen. Points outside even that use GetAngScale instead of GetScale.
        screenRectangle.Inflate(15, 15);
        if (!FindWhichViewTheLocationPointIs(screenRectangle, locationPoint))
        {
            return ScreenExtensions.GetAngScale(screen);
        }
        else
        {
            return ScreenExtensions.GetScale(screen);
        }
    }

    private Screen GetCurrentScreen(UIApplication uiApp)
    {
        return GetScreenBasedOnHandle(uiApp);
    }

    private Screen GetScreenBasedOnHandle(UIApplication uiApp)
    {
        var revitWindow = uiApp.MainWindowHandle;
        return Screen.FromHandle(revitWindow);
    }



    private Point ScalePoint(Point scaledLocationPoint, double screenScale)
    {
        return new Point((int)(scaledLocationPoint.X / screenScale), (int)(scaledLocationPoint.Y / screenScale));
    }

    private double GetRibbonPaneHeight()
    {
        return Autodesk.Windows.ComponentManager.Ribbon.ActiveTab.RibbonControl.ActualHeight;
    }

    private Point GetFirstLocationPoint(UIApplication uiApp)
    {
        var rect = uiApp.MainWindowExtents;
        var top = (double)rect.Top;
        return new Point(rect.Left, (int)top);
    }

    private bool FindWhichViewTheLocationPointIs(Rectangle screenRectangle, Point boundedPoint)
    {
        return screenRectangle.Contains(boundedPoint);
    }

    public void ShowFormAtLocation(UIApplication uiApp)
    {
        Form form = new() { StartPosition = FormStartPosition.Manual };
        var locationPoint = GetLocationPoint(uiApp);
        form.Left = locationPoint.X;
        form.Top = locationPoint.Y;
        form.ShowDialog();
    }
}
