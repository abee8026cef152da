using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Maps model points to positions in the WPF overlay.
/// </summary>
internal interface IPointMapper
{
    void MapPoint(UIDocument uiDocument);
    /// <summary>
    /// Returns null when the point has no position in the overlay.
    /// </summary>
    System.Windows.Point? MapPoint(XYZ point);
}
