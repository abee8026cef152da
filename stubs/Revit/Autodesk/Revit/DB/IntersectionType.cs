// Stand-in for the host (Revit API): how another element meets a toposolid.
namespace Autodesk.Revit.DB
{
    public enum IntersectionType
    {
        Intersects = 0,
        ExcavatedBy = 1
    }
}
