using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISessionProvider
{
    /// <summary>
    /// Returns the current SurfaceSelection for the application.
    /// </summary>
    SurfaceSelection GetSession(UIApplication uiApplication);
}
