// Stand-in for the host (Revit API): the kinds of dimension styles (only those the callers name, and the default).
namespace Autodesk.Revit.DB
{
    public enum DimensionStyleType
    {
        Linear = 0,
        SpotElevation = 4,
    }
}
