using Autodesk.Revit.DB;

internal interface IProviderStore
{
    /// <summary>
    /// Stores a selection result in the document; LoadProvider reads it back.
    /// </summary>
    void SaveProvider(Document document, SelectionResult selectionResult);

    SelectionResult LoadProvider(Document document);
}
