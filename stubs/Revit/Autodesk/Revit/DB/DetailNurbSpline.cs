// Stand-in for the host (Revit API): a detail spline.
namespace Autodesk.Revit.DB
{
    public class DetailNurbSpline : DetailCurve
    {
    }
}
