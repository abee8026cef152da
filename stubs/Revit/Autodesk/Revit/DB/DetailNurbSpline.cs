// Stand-in for the host (Revit API): a detail NURBS spline.
namespace Autodesk.Revit.DB
{
    public class DetailNurbSpline : DetailCurve
    {
    }
}
