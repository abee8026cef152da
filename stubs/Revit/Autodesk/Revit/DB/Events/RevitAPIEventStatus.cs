// Stand-in for the host (Revit API): how the operation behind a post event ended.
namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }
}
