using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Returns the id of the element built from the loop.
/// </summary>
internal interface IElementCreator
{
    ElementId CreateElement(UIApplication uiapp, BoundaryLoop loop);
}
