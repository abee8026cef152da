using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal interface IElementTagger
{
    /// <summary>
    /// Marks a schedule as one that this tool made; MatchesFilter tells the marked ones.
    /// </summary>
    void StoreUniqueId(Element element);

    bool MatchesFilter(Element element);
}
