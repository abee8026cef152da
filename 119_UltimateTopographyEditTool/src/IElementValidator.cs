namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Validates element ids within one document.
/// </summary>
internal interface IElementValidator
{
    bool ValidateElements(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds);
}
