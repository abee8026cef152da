using Autodesk.Revit.DB;

internal sealed partial class DocumentSelectionFilter
{
    /// <summary>
    /// The session's markers are points: only a point can be picked on them.
    /// </summary>
    private static bool IsSuitableGeometry(GeometryObject geometryObject) => geometryObject is Point;
}
