using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Needs the UI application as well as the model point.
/// </summary>
internal interface IPointPlacer
{
    void PlacePoint(UIApplication uiapp, XYZ point);
}
