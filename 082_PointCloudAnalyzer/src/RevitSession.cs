using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PointCloudAnalyzer.UI.Tools;

namespace PointCloudAnalyzer; // the point cloud tool's own session: 044 holds another global RevitSession

/// <summary>
/// The host objects of the running point cloud session, set when the session starts (SessionState.StartSession).
/// </summary>
internal static class RevitSession
{
    public static UIDocument ActiveUiDocument;

    public static Autodesk.Revit.ApplicationServices.Application Application;

    public static Document Document;

    /// <summary>
    /// The last request handed to the host: what raising an external event returned.
    /// </summary>
    private static ExternalEventRequest pendingRequest = ExternalEventRequest.Accepted;

    public static UIApplication UiApplication;

    public static int VersionNumber;

    /// <summary>
    /// Keeps the request and brings the host's window to the front: the host runs a raised external event
    /// only when it is idle, and a tool window of ours may hold the focus.
    /// </summary>
    public static void SetExternalRequest(ExternalEventRequest request)
    {
        pendingRequest = request;
        if (UiApplication != null)
            PressKey.SetForegroundWindow(UiApplication.MainWindowHandle);
    }

    /// <summary>
    /// Takes the host objects of the document that holds the session's point cloud.
    /// </summary>
    public static void Start(Document document)
    {
        Document = document;
        Application = document.Application;
        ActiveUiDocument = new UIDocument(document);
        UiApplication = ActiveUiDocument.Application;
        VersionNumber = int.Parse(Application.VersionNumber);
    }
}
