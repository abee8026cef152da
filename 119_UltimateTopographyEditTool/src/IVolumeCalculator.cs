namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Computes a boundary from points using a tolerance.
/// </summary>
internal interface IVolumeCalculator
{
    Boundary CalculateVolume(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, double tolerance);
    void ApplyResultOptions(ITopoSurfaceEditor editor);
}
