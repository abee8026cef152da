// Stand-in for the host (Revit API): a straight detail line drawn in a view.
namespace Autodesk.Revit.DB
{
    public class DetailLine : DetailCurve
    {
    }
}
