using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Command with two entry points, one taking the application and one without arguments.
/// </summary>
internal interface IRevitExternalCommand
{
    void Execute(UIApplication application);

    bool Execute();
}
