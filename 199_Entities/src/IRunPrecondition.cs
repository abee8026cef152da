using Autodesk.Revit.UI;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IRunPrecondition
{
    /// <summary>
    /// Asks (or answers from the stored choice) whether existing images are created again.
    /// </summary>
    bool ShowRecreateImagesPrompt(UIApplication uiApp);
}
