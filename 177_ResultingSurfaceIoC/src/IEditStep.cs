using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// One step of the edit round: told when the round starts (with the application) and when it finishes.
/// </summary>
internal interface IEditStep
{
    void WhenConstructed(UIApplication application);

    void WhenFinished();
}
