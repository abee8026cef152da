/*
 * Works out where a tool window should open relative to Revit's main window and makes Revit its
 * owner. GetLocationPoint takes Revit's top-left corner and adds fixed horizontal and vertical
 * offsets plus the ribbon height, each multiplied by the monitor scale, then divides the whole
 * point by that scale. If the result falls inside an enlarged rectangle of any open view, Revit's
 * own scaled corner is returned instead.
 */
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using UltimateTopographyEditTool.Common.PathGetter;

namespace UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
internal class WindowLocationProvider : IWindowLocationProvider
{
    /// <summary>
    /// Both offsets are read from constants when the type loads and are multiplied by the scale
    /// before use.
    /// </summary>
    private static int _hor_offset = AddConstNS.multTopoConst;
    private static int _vert_offset = AddConstNS.addTopoConst;
    public System.Drawing.Point GetLocationPoint(UIApplication uiapp)
    {
        var revitP = GetRevitLeftTopPoint(uiapp);

        var scale = GetScale(revitP, uiapp);

        var ribbonHeight = GetRibbonHeight();

        // Example: with Revit at (100, 50) and scale 1.5, the point is 100 + 1.5 × horizontal
        // offset and 50 + 1.5 × (ribbon height + vertical offset), before ScalePoint divides both
        // coordinates by 1.5.
        var locpoint = new System.Drawing.Point(revitP.X + (int)(_hor_offset * scale), revitP.Y + (int)((ribbonHeight + _vert_offset) * scale));

        var locpointScaled = ScalePoint(locpoint, scale);

        if (IsPointInsideDrawingArea(uiapp, locpointScaled, scale) == false)
            return locpointScaled;


        var revitPScaled = ScalePoint(revitP, scale);
        return revitPScaled;
    }

    public void SetRevitAsFather(System.Windows.Window view, UIApplication uiapp)
    {
        var hw_source = new WindowInteropHelper(view);
        // Setting the owner handle keeps the window above Revit and makes it minimize along with
        // Revit.
        hw_source.Owner = uiapp.MainWindowHandle;
    }

    private double GetScale(
    System.Drawing.Point point, UIApplication uiapp)
    {
        Screen myScreen = GetScreen(uiapp);
        var rect = myScreen.Bounds;
        // Shrinking the bounds by one pixel on every side means a corner lying exactly on the
        // screen edge gets the angular scale.
        rect.Inflate(-1, -1);

        if (IsPointInside(rect, point))
            return myScreen.GetScale();

        return myScreen.GetAngScale();
    }

    private Screen GetScreen(UIApplication uiapp)
    {
        return GetScreenMet(uiapp);
    }

    private Screen GetScreenMet(UIApplication uiapp)
    {
        return Screen.FromHandle(uiapp.MainWindowHandle);
    }
    private System.Drawing.Point ScalePoint(System.Drawing.Point newPoint, double scale)
    {
        return new System.Drawing.Point((int)(newPoint.X / scale), (int)(newPoint.Y / scale));
    }

    private bool IsPointInsideDrawingArea(UIApplication uiapp, System.Drawing.Point testPoint, double scale)
    {
        // Needs an active document, since its open views supply the rectangles.
        var uiviews = uiapp.ActiveUIDocument.GetOpenUIViews();
        foreach (var rect1 in uiviews.Select(s => s.GetWindowRectangle()))
        {
            var rect = new System.Drawing.Rectangle(
                (int)(rect1.Left / scale),
                (int)(rect1.Top / scale),
                (int)((rect1.Right - rect1.Left) / scale),
                (int)((rect1.Bottom - rect1.Top) / scale));

            // Each side grows by a quarter of the width or height, divided by the scale again: at
            // scale 1 an 800-pixel-wide view becomes 1200 wide.
            rect.Inflate((int)(rect.Width * 0.25 / scale), (int)(rect.Height * 0.25 / scale));
            if (rect.Contains(testPoint))
                return true;
        }
        return false;
    }

    private double GetRibbonHeight()
    {
        return ComponentManager.Ribbon.ActiveTab.RibbonControl.ActualHeight;
    }


    private System.Drawing.Point GetRevitLeftTopPoint(UIApplication uiapp)
    {
        var mainWindowExtents = uiapp.MainWindowExtents;
        var y = mainWindowExtents.Top;
        var x = mainWindowExtents.Left;
        return new System.Drawing.Point((int)x, (int)y);
    }

    private bool IsPointInside(System.Drawing.Rectangle rectangle, System.Drawing.Point locPoint)
    {
        return rectangle.Contains(locPoint);
    }


    public void ShowTestWindow(UIApplication uiapp)
    {
        var testWindow = new System.Windows.Forms.Form()
        {
            StartPosition = System.Windows.Forms.FormStartPosition.Manual
        };
        var locPoint = GetLocationPoint(uiapp);


        testWindow.Left = locPoint.X; testWindow.Top = locPoint.Y;
        testWindow.ShowDialog();
    }
}
