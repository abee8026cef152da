// Stand-in for the host (Revit API): how two sets (curves, faces) compare.
namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult
    {
        LeftEmpty = 1,
        RightEmpty = 2,
        BothEmpty = 3,
        Subset = 4,
        Superset = 8,
        Overlap = 16,
        Disjoint = 32,
        Equal = 64,
    }
}
