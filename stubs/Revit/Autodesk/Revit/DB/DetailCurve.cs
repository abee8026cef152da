// Stand-in for the host (Revit API): a detail line drawn in a view, with its line style.
namespace Autodesk.Revit.DB
{
    public class DetailCurve : CurveElement
    {
    }
}
