using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IStartable
{
    /// <summary>
    /// Runs the schedule command behind its licence check.
    /// </summary>
    void StartupWithLicenseCheck(UIApplication uiApplication);

    /// <summary>
    /// Sets up the services the command needs, at the host's start.
    /// </summary>
    void RegisterStartupServices(ControlledApplication controlledApplication);
}
