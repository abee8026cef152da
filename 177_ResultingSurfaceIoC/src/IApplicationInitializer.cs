using Autodesk.Revit.UI;

internal interface IApplicationInitializer
{
    /// <summary>
    /// Runs when the application is initialised.
    /// </summary>
    void OnApplicationInit(UIApplication uiApplication);
}
