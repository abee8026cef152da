using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Adapts ToolIdentity's load and save to the IRecordStore interface.
/// </summary>
internal sealed class DocumentDataAccessor : IRecordStore
{
    public ElevationSettings3 GetRecords(Document document)
    {
        return new ToolIdentity().Load(document);
    }

    public void SetRecords(Document document, ElevationSettings3 records)
    {
        // A null record set is ignored, so the settings already stored in the document stay as
        // they are.
        if (records == null)
        {
            return;
        }

        new ToolIdentity().Save(document, records);
    }
}
