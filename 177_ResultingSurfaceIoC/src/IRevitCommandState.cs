using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Command state that can report availability and run.
/// </summary>
internal interface IRevitCommandState
{
    void Run(UIApplication application);

    bool Run();

    bool IsAvailable();
}
