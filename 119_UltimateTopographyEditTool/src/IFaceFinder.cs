namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Finds the faces behind a reference in a document.
/// </summary>
internal interface IFaceFinder
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Face> FindFaces(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.Document document);
}
