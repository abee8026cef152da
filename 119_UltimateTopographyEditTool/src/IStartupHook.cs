/// <summary>
/// Startup callback for the application.
/// </summary>
internal interface IStartupHook
{
    void OnStartup(Autodesk.Revit.UI.UIApplication uiApplication);
}
