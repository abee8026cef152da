// Stand-in for the host (Revit API): a model NURBS spline.
namespace Autodesk.Revit.DB
{
    public class ModelNurbSpline : ModelCurve
    {
    }
}
