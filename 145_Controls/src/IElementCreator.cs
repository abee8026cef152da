using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Returns the id of the element built from the loop.
/// </summary>
internal interface IElementCreator
{
    ElementId CreateElement(UIApplication uiapp, BoundaryLoop loop);
}
