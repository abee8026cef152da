using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// ModelToScreenPoint returns a nullable point, so callers have to handle a missing screen
/// position.
/// </summary>
internal interface IViewPointResolver
{
    XYZ ScreenToModelPoint(UIDocument uidoc, System.Drawing.Point point);

    /// <summary>
    /// Takes view coordinates as doubles, not a screen point.
    /// </summary>
    XYZ ViewToModelPoint(UIView uiView, View view, double x, double y);

    System.Drawing.Point? ModelToScreenPoint(UIDocument uidoc, XYZ point);
}
