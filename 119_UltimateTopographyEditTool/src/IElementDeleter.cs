namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Deletes everything, or only the given ids in a document.
/// </summary>
internal interface IElementDeleter
{
    void DeleteAll();
    void DeleteElements(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds);
}
