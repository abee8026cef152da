// Stand-in for the host (Revit API): the host's answer to a request to raise an external event.
namespace Autodesk.Revit.UI
{
    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut
    }
}
