using Autodesk.Revit.UI;

internal interface IStartupHandler
{
    /// <summary>
    /// Called with the Revit UI application at startup.
    /// </summary>
    void OnStartup(UIApplication uiApp);
}
