using Autodesk.Revit.UI;

namespace PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS
{
    /// <summary>
    /// The handler that the profile window's external event runs.
    /// </summary>
    public interface ICurbCreationWindowHandler : IExternalEventHandler
    {
    }
}
