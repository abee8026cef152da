using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IColorResolver
{
    /// <summary>
    /// Takes three element ids after the document.
    /// </summary>
    Color ResolveColor(Document p0, ElementId p1, ElementId p2, ElementId p3);
}
