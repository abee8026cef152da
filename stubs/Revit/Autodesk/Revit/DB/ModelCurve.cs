// Stand-in for the host (Revit API): a model line drawn in the model.
namespace Autodesk.Revit.DB
{
    public class ModelCurve : CurveElement
    {
    }
}
