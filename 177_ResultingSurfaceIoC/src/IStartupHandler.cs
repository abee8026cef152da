using Autodesk.Revit.UI;

internal interface IStartupHandler
{
    /// <summary>
    /// Runs at application startup.
    /// </summary>
    void OnStartup(UIControlledApplication application);
}
