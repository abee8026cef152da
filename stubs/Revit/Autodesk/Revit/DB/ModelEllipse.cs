// Stand-in for the host (Revit API): a model line drawn along an ellipse.
namespace Autodesk.Revit.DB
{
    public class ModelEllipse : ModelCurve
    {
    }
}
