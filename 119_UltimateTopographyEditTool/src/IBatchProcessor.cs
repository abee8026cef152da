namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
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
