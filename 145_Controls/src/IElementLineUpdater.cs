using Autodesk.Revit.DB;

/// <summary>
/// Replaces or updates the lines held by the element.
/// </summary>
internal interface IElementLineUpdater
{
    void UpdateElementLines(Element element, IList<Line> lines);
}
