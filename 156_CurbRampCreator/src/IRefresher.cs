using Autodesk.Revit.UI;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Sends Escape to the host's main window, which ends a running pick.
/// </summary>
internal interface IRefresher
{
    void CaptureMainWindow(UIApplication uiApplication);
    void PostEscape();
    void SendEscapeKey();
}
