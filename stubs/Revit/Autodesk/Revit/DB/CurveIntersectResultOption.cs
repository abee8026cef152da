// Stand-in for the host (Revit API): how much a curve intersection reports.
namespace Autodesk.Revit.DB
{
    public enum CurveIntersectResultOption
    {
        Simple = 0,
        Detailed = 1,
    }
}
