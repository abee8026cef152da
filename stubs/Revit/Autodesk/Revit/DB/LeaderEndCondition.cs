// Stand-in for the host (Revit API): whether a tag's leader end is attached to the element or free.
namespace Autodesk.Revit.DB
{
    public enum LeaderEndCondition
    {
        Attached,
        Free
    }
}
