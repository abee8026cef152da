using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Reads and writes placement options through GuidHolder for the given document.
/// </summary>
internal sealed class StoredDataProvider : IOptionAccessor
{
    public PlacementOptions AccessOptions(Document document)
    {
        return new GuidHolder().bhj(document);
    }

    public void AccessOptions(Document document, PlacementOptions options)
    {
        new GuidHolder().bhj(document, options);
    }
}
