using Autodesk.Revit.DB;

// Members of the geometry helpers that their callers name and no part holds.
public static partial class GeometryHelpers
{
    /// <summary>True when the curve runs straight up or down (its ends share X and Y).</summary>
    public static bool isVertical(this iCurve iC) => XYCompare(iC.C.GetEndPoint(0), iC.C.GetEndPoint(1), 9);

    public static iCurve NiC(Curve c) => mFun.NiC(c);

    public static XYZ Z0(XYZ p) => ProjectToZeroPlane(p);
}
