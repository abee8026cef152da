using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IDocumentDataStore
{
    /// <summary>
    /// The overload with a holder writes, the one without returns.
    /// </summary>
    OffsetRangeHolder LoadDocumentData(Document p0);
    void LoadDocumentData(Document p0, OffsetRangeHolder p1);
}
