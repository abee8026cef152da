/*
 * Turns a Revit PolyLine into a list of curves. It records the polyline, its computed signature
 * and its coordinate count as identity values through AddIdentity.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed partial class PolyLineGeometry : CurveSource2
{
    private readonly IList<Curve> _curves;

    public PolyLineGeometry(PolyLine x)
    {
        AddIdentity(x);
        AddIdentity(ComputeSignature(x));
        _curves = BuildCurves(x);
        AddIdentity(x.NumberOfCoordinates);
    }
}
