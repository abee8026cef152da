// Stand-in for the host (Revit API): kinds of boolean operations on solids.

namespace Autodesk.Revit.DB
{
    public enum BooleanOperationsType
    {
        Union,
        Difference,
        Intersect
    }
}
