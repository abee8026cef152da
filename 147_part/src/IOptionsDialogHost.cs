using Autodesk.Revit.UI;

/// <summary>
/// The snap tool's options panel in the host window: it is set up at startup, takes the new plane
/// height after each snap, and is shown, hidden or closed after a cancelled pick.
/// </summary>
internal interface IOptionsDialogHost
{
    void OnStartup(UIControlledApplication uiControlledApplication);

    void OnUpdate(UIApplication uiApplication, double dValue);

    void Activate();

    void Deactivate();

    void AdditionalFinish();
}
