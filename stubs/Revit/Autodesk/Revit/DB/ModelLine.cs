// Stand-in for the host (Revit API): a straight model line.
namespace Autodesk.Revit.DB
{
    public class ModelLine : ModelCurve
    {
    }
}
