using Autodesk.Revit.DB;

internal interface IElementBatchUpdater
{
    /// <summary>
    /// Applies one update to every element in the array within the given document.
    /// </summary>
    void ApplyToElements(Document doc, Element[] elements);
}
