/// <summary>
/// Computes a boundary from points using a tolerance.
/// </summary>
internal interface IVolumeCalculator
{
    Boundary CalculateVolume(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, double tolerance);
    void ApplyResultOptions(ITopoSurfaceEditor editor);
}
