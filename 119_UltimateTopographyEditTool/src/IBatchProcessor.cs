/// <summary>
/// Batches documents and points, then flushes and completes the batch.
/// </summary>
internal interface IBatchProcessor
{
    void ProcessDocument(Autodesk.Revit.DB.Document document);
    void ProcessPoints(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
    void ProcessAll();
    void FlushBatch();
    void CompleteBatch();
}
