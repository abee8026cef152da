using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface IStartupHandler
{
    /// <summary>
    /// Runs at application startup.
    /// </summary>
    void OnStartup(UIControlledApplication application);
}
