/*
 * Wraps a Revit curve as a CurveSource2 by appending the curve's length, then the curve itself,
 * then the value 2. The curve's length is read first, so a null curve throws.
 */
using Autodesk.Revit.DB;

internal sealed class CurveOperation : CurveSource2
{
    private readonly Curve curve;

    public CurveOperation(Curve curve)
    {
        Append(curve.Length);
        Append((GeometryObject)curve);
        this.curve = curve;
        Append(2);
    }
}
