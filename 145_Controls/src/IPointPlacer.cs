using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Needs the UI application as well as the model point.
/// </summary>
internal interface IPointPlacer
{
    void PlacePoint(UIApplication uiapp, XYZ point);
}
