// Stand-in for the host (Revit API): a straight detail line.
namespace Autodesk.Revit.DB
{
    public class DetailLine : DetailCurve
    {
    }
}
