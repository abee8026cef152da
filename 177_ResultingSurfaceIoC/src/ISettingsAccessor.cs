using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ISettingsAccessor
{
    /// <summary>
    /// Returns the current SelectionResult for the application.
    /// </summary>
    SelectionResult GetProvider(UIApplication uiApplication);
}
