using Autodesk.Revit.DB;

/// <summary>
/// Carries a curve's graphics style over to the curves cut from it.
/// </summary>
internal static class CurveExtensions
{
    internal static void ApplyParameters(this Curve curve, Curve source)
    {
        curve.GraphicsStyleId = source.GraphicsStyleId;
    }

    internal static XYZ StartPoint(this Curve curve) => curve.GetEndPoint(0);
}
