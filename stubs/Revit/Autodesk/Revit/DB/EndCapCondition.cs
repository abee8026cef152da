// Stand-in for the host (Revit API): how a compound structure ends.

namespace Autodesk.Revit.DB
{
    public enum EndCapCondition
    {
        NoEndCap = 0,
        Exterior = 1,
        Interior = 2
    }
}
