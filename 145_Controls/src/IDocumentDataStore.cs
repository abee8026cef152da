using Autodesk.Revit.DB;

internal interface IDocumentDataStore
{
    /// <summary>
    /// The overload with a holder writes, the one without returns.
    /// </summary>
    OffsetRangeHolder LoadDocumentData(Document p0);
    void LoadDocumentData(Document p0, OffsetRangeHolder p1);
}
