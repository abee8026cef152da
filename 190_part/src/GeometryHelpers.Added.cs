using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

// Members of the geometry helpers that their callers name and no part holds.
public static partial class GeometryHelpers
{
    /// <summary>The location as the kind of location the caller expects, or null.</summary>
    public static T As<T>(this Location location) where T : Location => location as T;

    /// <summary>True when the curve runs straight up or down (its ends share X and Y).</summary>
    public static bool isVertical(this iCurve iC) => XYCompare(iC.C.GetEndPoint(0), iC.C.GetEndPoint(1), 9);

    public static iCurve NiC(Curve c) => mFun.NiC(c);

    public static XYZ Z0(XYZ p) => ProjectToZeroPlane(p);

    /// <summary>The point in plan: the same X and Y at height 0.</summary>
    public static XYZ Z00(XYZ p) => new XYZ(p.X, p.Y, 0);

    /// <summary>The point raised (or lowered) to height z, X and Y kept.</summary>
    public static XYZ ZUpp(XYZ p, double z) => new XYZ(p.X, p.Y, z);
}

/// <summary>
/// The height helper as an extension of a point; "using static GeometryHelpers" doesn't
/// bring extension methods in by their simple names, so it stands here (Z00 as an extension is 007's XYZExtensions.Z00).
/// </summary>
public static class PointHeightExtensions
{
    public static XYZ ZUpp(this XYZ p, double z) => GeometryHelpers.ZUpp(p, z);
}
