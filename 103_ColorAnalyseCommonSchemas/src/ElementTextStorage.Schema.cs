using Autodesk.Revit.DB;

/// <summary>
/// The schema of the text kept on elements: the analysis materials keep there the unique id of the
/// analysis element they colour. The first commit holds no values for the schema's id and names:
/// the id is the program's own, the names stand for themselves.
/// </summary>
internal sealed partial class ElementTextStorage
{
    private const string TagSchema_ElementTextStorageGuid = "0bd5306d-9309-4288-85a6-864ae0105634";

    private const string TagSchema_ElementTextStorageName = "ElementTextStorage";

    private const string TagSchema_ElementTextTag = "ElementTextTag";

    /// <summary>
    /// True when the element keeps the given analysis element's unique id.
    /// </summary>
    public bool IsConnectedAnalysColorSlopeIncludedInExtensibleStorage(Element element, string analysisElementUniqueId)
    {
        return ReadValue(element) == analysisElementUniqueId;
    }
}
