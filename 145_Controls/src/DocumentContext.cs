using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Element writer tied to a Revit Document. As shown, it only holds the document reference.
/// </summary>
internal sealed class DocumentContext : IElementWriter
{
    /// <summary>
    /// Nothing shown here assigns this field, so it stays null after construction.
    /// </summary>
    private Document _document;

    public DocumentContext() { }
}
