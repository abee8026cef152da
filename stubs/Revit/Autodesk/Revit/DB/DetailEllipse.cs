// Stand-in for the host (Revit API): a detail ellipse.
namespace Autodesk.Revit.DB
{
    public class DetailEllipse : DetailCurve
    {
    }
}
