/*
 * Keeps two fixed points and a curve source, all readonly.
 */
using DB = Autodesk.Revit.DB;

internal sealed class LineSnapper
{
    private readonly EnvCurveSource envCurveSource;
    private readonly DB.XYZ firstPoint;
    private readonly DB.XYZ secondPoint;
}
