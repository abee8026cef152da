// Stand-in for the host (Revit API): how two geometries relate.
namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult
    {
        LeftEmpty = 2,
        RightEmpty = 4,
        BothEmpty = 6,
        Subset = 8,
        Superset = 16,
        Equal = 24,
        Disjoint = 32,
        Overlap = 64
    }
}
