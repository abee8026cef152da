/*
 * Estimates how much model length 20 screen pixels cover in the active view. It returns 0 when no
 * open UI view matches the active view. Otherwise it divides the visible model width by the window
 * width in pixels. For example, 100 model units shown across 1000 pixels give 20 * 100 / 1000 = 2.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

class ZoomScaleCalculator : IZoomScaleCalculator
{
    public ZoomScaleCalculator()
    {
    }

    public double GetZoomScale(UIDocument uidocument)
    {
        UIView uiView;
        var uiViews = uidocument.GetOpenUIViews();
        if ((uiView = uiViews.FirstOrDefault(xx => xx.ViewId.Equals(uidocument.ActiveGraphicalView.Id))) == null)
        {
            return default(double);
        }

        var rectangle = uiView.GetWindowRectangle();
        var distanceInPixelX = rectangle.Right - rectangle.Left;
        var zoomCorners = uiView.GetZoomCorners();
        var s = zoomCorners.FirstOrDefault();
        var e = zoomCorners[1];
        var activeView = uidocument.ActiveGraphicalView;
        var invT = Transform.Identity;
        
        // Putting the frame at the first zoom corner with the view's right and up axes makes the
        // second corner's X equal the visible width along the screen's horizontal.
        invT.Origin = s;
        invT.BasisX = activeView.RightDirection.Normalize();
        invT.BasisY = activeView.UpDirection.Normalize();
        invT.BasisZ = activeView.RightDirection.CrossProduct(activeView.UpDirection).Normalize();
        var em = invT.Inverse.OfPoint(e).X;
        return 20 *em  / distanceInPixelX;
    }
}
