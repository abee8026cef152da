using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Operator for stored document options
/// </summary>
internal sealed class DocumentDataAccessor2 : IInfoStore
{
    /// <summary>
    /// Get stored options of the document
    /// </summary>
    /// <param name="document">Document for working</param>
    /// <returns>Stored options</returns>
    public ContourOptions GetInfo(Document document)
    {
        // Reads the stored options through ToolIdentity3 each time, so the result reflects what is
        // currently saved in the document.
        return new ToolIdentity3().ebx(document);
    }
    /// <summary>
    /// Set stored options of the document
    /// </summary>
    /// <param name="document">Document for working</param>
    /// <param name="useList">Options to store</param>
    public void SetInfo(Document document, ContourOptions useList)
    {
        // Writes the options back through ToolIdentity3; the caller owns the document and any
        // transaction this write needs.
        new ToolIdentity3().ebx(document, useList);
    }
}
