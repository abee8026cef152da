// Stand-in for the host (Revit API): which segments a solid-curve intersection returns.
namespace Autodesk.Revit.DB
{
    public enum SolidCurveIntersectionMode
    {
        CurveSegmentsInside,
        CurveSegmentsOutside
    }
}
