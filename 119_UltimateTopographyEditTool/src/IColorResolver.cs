namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Resolves a colour from element, material and category ids.
/// </summary>
internal interface IColorResolver
{
    Autodesk.Revit.DB.Color ResolveColor(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.ElementId elementId, Autodesk.Revit.DB.ElementId materialId, Autodesk.Revit.DB.ElementId categoryId);
}
