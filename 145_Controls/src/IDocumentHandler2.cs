using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Works on one UI document.
/// </summary>
internal interface IDocumentHandler2
{
    void HandleDocument(UIDocument uidoc);
}
