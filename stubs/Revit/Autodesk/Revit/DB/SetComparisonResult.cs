// Stand-in for the host (Revit API): how two pieces of geometry meet.

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult
    {
        Overlap = 8,
        Disjoint = 4,
        Subset = 16,
        Superset = 32,
        Equal = 64
    }
}
