using Autodesk.Revit.DB;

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
