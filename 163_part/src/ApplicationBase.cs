using Autodesk.Revit.ApplicationServices;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface ApplicationBase
{
    /// <summary>
    /// Reads the host's version at start; the checks below answer from it.
    /// </summary>
    void Initialize(ControlledApplication controlledApp);

    bool SupportsToposolid();

    bool IsRevit2022OrLater();
}
