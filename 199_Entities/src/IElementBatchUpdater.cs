using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IElementBatchUpdater
{
    /// <summary>
    /// Applies one update to every element in the array within the given document.
    /// </summary>
    void CleanupElements(Document doc, Element[] elements);
}
