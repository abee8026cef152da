// Stand-in for the host (Revit API): a detail arc.
namespace Autodesk.Revit.DB
{
    public class DetailArc : DetailCurve
    {
    }
}
