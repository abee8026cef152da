// Stand-in for the host (Revit API): a model spline through control points.
namespace Autodesk.Revit.DB
{
    public class ModelNurbSpline : ModelCurve
    {
    }
}
