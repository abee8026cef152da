// Stand-in for the host (Revit API): a model spline.
namespace Autodesk.Revit.DB
{
    public class ModelHermiteSpline : ModelCurve
    {
    }
}
