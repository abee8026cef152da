using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IDocumentCleaner
{
    void Clean();
    /// <summary>
    /// One overload takes a document, one takes none.
    /// </summary>
    void Clean(Document p0);
}
