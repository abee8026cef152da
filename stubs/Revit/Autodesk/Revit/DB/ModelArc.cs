// Stand-in for the host (Revit API): a model arc.
namespace Autodesk.Revit.DB
{
    public class ModelArc : ModelCurve
    {
    }
}
