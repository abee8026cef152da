// Stand-in for the host (Revit API): the kinds of solid booleans.
namespace Autodesk.Revit.DB
{
    public enum BooleanOperationsType
    {
        Union,
        Difference,
        Intersect
    }
}
