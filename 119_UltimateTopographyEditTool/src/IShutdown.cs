/// <summary>
/// Shutdown callback for the application.
/// </summary>
internal interface IShutdown
{
    void Shutdown(Autodesk.Revit.UI.UIApplication uiApplication);
}
