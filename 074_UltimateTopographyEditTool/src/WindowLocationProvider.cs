/*
 * Works out where to place a dialog relative to the Revit main window's top-left corner, below the
 * ribbon plus a fixed down offset and moved right by a fixed offset. Offsets are multiplied by a
 * screen scale, and the whole point is then divided by it. If the result falls inside any open
 * view rectangle (grown by a margin), the scaled main-window corner is used instead.
 * ShowPositionedForm places a WinForms dialog at that point.
 */
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class WindowLocationProvider : IWindowLocationProvider
{
    private static int WindowRightOffset = 20;
    private static int WindowDownOffset = 56;

    public Point GetLocationPoint(UIApplication i)
    {
        double coorectorOfTheScale;
        var mainWindowStartPoint = GetMainWindowStartPoint(i);
        // GetScale is used when the corner lies on the window's screen, and GetAngScale otherwise.
        coorectorOfTheScale = GetScaleForPoint(mainWindowStartPoint, i);
        Point startPoint;
        Point correctedMainWindowStartPoint = GetCorrectedPoint(mainWindowStartPoint, coorectorOfTheScale);
        var ribbonOffset = GetRibbonOffset();
        ribbonOffset += WindowDownOffset;
        ribbonOffset *= coorectorOfTheScale;
        // Example: corner (100,50), scale 1.5, ribbon 100. ribbonOffset is (100+56)·1.5 = 234,
        // giving the desired point (130,284), which GetCorrectedPoint turns into (86,189).
        var desiredPoint = new Point(mainWindowStartPoint.X + (int)(WindowRightOffset * coorectorOfTheScale), mainWindowStartPoint.Y + (int)ribbonOffset);
        startPoint = GetCorrectedPoint(desiredPoint, coorectorOfTheScale);
        if (IsDisturbingTheSideBarsOrHeaders(i, startPoint, coorectorOfTheScale))
        {
            return correctedMainWindowStartPoint;
        }

        return startPoint;
    }

    public void SetRevitAsFather(Window i, UIApplication x)
    {
        var helper = new System.Windows.Interop.WindowInteropHelper(i);
        helper.Owner = x.MainWindowHandle;
    }

    private double GetScaleForPoint(Point i, UIApplication x)
    {
        Screen screen = GetScreen(x);
        var rectangle = screen.Bounds;
        // Grows each side by 15 px, so a corner up to 15 px off the screen bounds still counts as
        // on it.
        rectangle.Inflate(15, 15);
        if (IsPointInRectangle(rectangle, i))
        {
            return screen.GetScale();
        }

        return screen.GetAngScale();
    }

    private Screen GetScreen(UIApplication i)
    {
        return GetScreenByHandle(i);
    }

    private Screen GetScreenByHandle(UIApplication i)
    {
        return Screen.FromHandle(i.MainWindowHandle);
    }

    private Point GetCorrectedPoint(Point i, double x)
    {
        // Truncates toward zero through the int casts.
        return new Point((int)(i.X / x), (int)(i.Y / x));

    }

    private bool IsDisturbingTheSideBarsOrHeaders(UIApplication i, Point x, double y)
    {
        foreach (var viewRec in i.ActiveUIDocument.GetOpenUIViews().Select(h => h.GetWindowRectangle()))
        {
            // The view rectangle is divided by the scale into the same units as the point, then
            // grown by 30·scale on every side before the containment test.
            var rec = new Rectangle((int)(viewRec.Left / y), (int)(viewRec.Top / y), (int)((viewRec.Right - viewRec.Left) / y), (int)((viewRec.Bottom - viewRec.Top) / y));
            rec.Inflate((int)(30 * y), (int)(30 * y));
            if (rec.Contains(x))
            {
                return true;
            }
        }
        return false;
    }

    private double GetRibbonOffset()
    {
        return ComponentManager.Ribbon.ActiveTab.RibbonControl.ActualHeight;
    }

    private Point GetMainWindowStartPoint(UIApplication i)
    {
        var window = i.MainWindowExtents;
        var top = window.Top;
        return new Point((int)window.Left, (int)top);
    }

    private bool IsPointInRectangle(Rectangle i, Point x)
    {
        return i.Contains(x);
    }

    public void ShowPositionedForm(UIApplication i)
    {
        var form = new Form { StartPosition = FormStartPosition.Manual };
        // The point is computed before the form is shown; Manual start position makes the form
        // keep Left and Top.
        var point = GetLocationPoint(i);
        form.Left = point.X;
        form.Top = point.Y;
        form.ShowDialog();
    }
}
