/*
 * Computes a screen position for a tool window near Revit's top-left corner, just below the
 * ribbon, allowing for monitor DPI scaling. GetLocationPoint takes the main window extents, picks
 * a scale from the monitor of Revit's main window, adds fixed offsets plus the ribbon height, and
 * divides the result by the scale. SetRevitAsFather makes Revit's main window the owner of a WPF
 * window, and ShowTestWindow shows an empty form at the computed point.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS
{
  internal class WindowLocationProvider : IWindowLocationProvider
  {
    public Point GetLocationPoint(UIApplication uiapp)
    {
      var revitPoint = GetRevitLeftTopPoint(uiapp);
      var scale = GetScale(revitPoint, uiapp);

      var revitScaledPoint = ScalePoint(revitPoint, scale);

      // The ribbon height is a WPF ActualHeight; the vertical offset is added first, and then the
      // sum is multiplied by the scale.
      var ribHeight = GetRibbonHeight();
      ribHeight += _vert_offset;
      ribHeight = ribHeight * scale;

      // Example: with scale 1.5, Revit at (0, 0) and a ribbon 94 high, this point is (30, 225),
      // and ScalePoint turns it into (20, 150).
      var newPoint = new Point(
        revitPoint.X + (int) (_hor_offset * scale),
        revitPoint.Y + (int) ribHeight);

      var scaledNewPoint = ScalePoint(newPoint, scale);
      return scaledNewPoint;
    }

    public void SetRevitAsFather(System.Windows.Window view, UIApplication uiapp)
    {
      // Setting Owner through WindowInteropHelper ties the WPF window to Revit's main window
      // handle; the helper object is not kept.
      var manager = new WindowInteropHelper(view) {Owner = uiapp.MainWindowHandle};
    }

    private double GetScale(Point point, UIApplication uiapp)
    {
      var screen = GetScreen(uiapp);
      var resultBounds = screen.Bounds;
      // The screen bounds grow by 15 pixels on each side. If Revit's top-left corner lies outside
      // even these bounds, the angular DPI scale is used instead of the effective one.
      resultBounds.Inflate(15, 15);

      return !IsPointInside(resultBounds, point)
        ? screen.GetAngScale()
        : screen.GetScale();
    }

    private System.Windows.Forms.Screen GetScreen(UIApplication uiapp)
    {
      return GetScreenMet(uiapp);
    }

    private System.Windows.Forms.Screen GetScreenMet(UIApplication uiapp)
    {
      return System.Windows.Forms.Screen.FromHandle(uiapp.MainWindowHandle);
    }

    private Point ScalePoint(Point newPoint, double scale)
    {
      // Divides both coordinates by the scale and truncates toward zero, for example 225 / 1.5 =
      // 150.
      return new Point((int) (newPoint.X / scale), (int) (newPoint.Y / scale));
    }

    private bool IsPointInsideDrawingArea(UIApplication uiapp, Point testPoint, double scale)
    {
      foreach (var rectangle in uiapp.ActiveUIDocument.GetOpenUIViews()
                 .Select(s => s.GetWindowRectangle()))
      {
        // Each open view's window rectangle is divided by the scale, then grown by 30 * scale on
        // every side before the point is tested against it.
        var drawingRect = new Rectangle((int) (rectangle.Left / scale), (int) (rectangle.Top / scale),
          (int) ((rectangle.Right - rectangle.Left) / scale),
          (int) ((rectangle.Bottom - rectangle.Top) / scale));
        drawingRect.Inflate((int) (30 * scale), (int) (30 * scale));
        if (drawingRect.Contains(testPoint)) return true;
      }

      return false;
    }

    private double GetRibbonHeight()
    {
      // Reads the actual rendered height of the active ribbon tab's control, cast to a WPF
      // FrameworkElement.
      return ((System.Windows.FrameworkElement)ComponentManager.Ribbon.ActiveTab.RibbonControl)
        .ActualHeight;
    }

    private Point GetRevitLeftTopPoint(UIApplication uiapp)
    {
      var resultRec = uiapp.MainWindowExtents;
      var y = resultRec.Top;
      return new Point(resultRec.Left, y);
    }

    /// <summary>
    /// Offsets from Revit's top-left corner before scaling; GetLocationPoint multiplies both of
    /// them by the scale.
    /// </summary>
    private static int _hor_offset = 20;
    private static int _vert_offset = 56;

    private bool IsPointInside(Rectangle rectangle, Point locPoint)
    {
      return rectangle.Contains(locPoint);
    }

    public void ShowTestWindow(UIApplication uiapp)
    {
      // Manual start position makes the form use the Left and Top values set below instead of the
      // default placement.
      System.Windows.Forms.Form form = new System.Windows.Forms.Form {StartPosition = System.Windows.Forms.FormStartPosition.Manual};
      var point = GetLocationPoint(uiapp);
      form.Left = point.X;
      form.Top = point.Y;
      form.ShowDialog();
    }
  }
}
