// Stand-in for the host (Revit API): a model line drawn along a spline.
namespace Autodesk.Revit.DB
{
    public class ModelHermiteSpline : ModelCurve
    {
    }
}
