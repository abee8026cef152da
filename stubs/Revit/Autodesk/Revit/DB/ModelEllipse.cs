// Stand-in for the host (Revit API): a model ellipse.
namespace Autodesk.Revit.DB
{
    public class ModelEllipse : ModelCurve
    {
    }
}
