using Autodesk.Revit.UI;

internal interface ISessionProvider
{
    /// <summary>
    /// Returns the current SurfaceSelection for the application.
    /// </summary>
    SurfaceSelection GetSession(UIApplication uiApplication);
}
