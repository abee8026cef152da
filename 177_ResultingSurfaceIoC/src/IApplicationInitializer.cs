using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IApplicationInitializer
{
    /// <summary>
    /// Runs when the application is initialised.
    /// </summary>
    void OnApplicationInit(UIApplication uiApplication);
}
