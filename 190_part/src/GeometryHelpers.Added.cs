using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

// Members of the geometry helpers that their callers name and no part holds.
public static partial class GeometryHelpers
{
    /// <summary>True when the points lie within the tolerance of each other in X and in Y (Z is not looked at).</summary>
    public static bool AreEqual_XY(XYZ p0, XYZ p1, double tolerance) =>
        System.Math.Abs(p0.X - p1.X) < tolerance && System.Math.Abs(p0.Y - p1.Y) < tolerance;

    /// <summary>The location as the kind of location the caller expects, or null.</summary>
    public static T As<T>(this Location location) where T : Location => location as T;

    /// <summary>
    /// Which side of its location curve the wall faces: right when its orientation (flip included)
    /// points to the right of the curve's direction seen from above. Written from its one caller
    /// (PointsPreparatorLocationToVGD), which takes the left or right side points by it.
    /// </summary>
    public static WallDir GetDirWall(Wall wall)
    {
        var c = ((LocationCurve)wall.Location).Curve;
        return new WallDir(wall.Orientation.DotProduct(RightAt(c, c.GetEndPoint(0))) > 0);
    }

    /// <summary>The wall's left side points: its location curve's points (all tessellated, or only its ends) moved half its width to the left.</summary>
    public static List<XYZ> GetLftPnts(Wall wall, bool tessellated) => SidePoints(wall, tessellated, -1);

    /// <summary>The wall's right side points: its location curve's points (all tessellated, or only its ends) moved half its width to the right.</summary>
    public static List<XYZ> GetRghtPnts(Wall wall, bool tessellated) => SidePoints(wall, tessellated, 1);

    /// <summary>True when the curve runs straight up or down (its ends share X and Y).</summary>
    public static bool isVertical(this iCurve iC) => XYCompare(iC.C.GetEndPoint(0), iC.C.GetEndPoint(1), 9);

    /// <summary>True when the two points coincide within the host's default tolerance.</summary>
    public static bool IsEqual(this XYZ p, XYZ q) => p.IsAlmostEqualTo(q);

    public static iCurve NiC(Curve c) => mFun.NiC(c);

    /// <summary>The point dropped onto the unbounded line through a and b.</summary>
    public static IntersectionResult Project(this XYZ p, XYZ a, XYZ b)
    {
        var d = (b - a).Normalize();
        var q = a + d * (p - a).DotProduct(d);
        return new IntersectionResult { XYZPoint = q, Distance = p.DistanceTo(q), Parameter = (q - a).DotProduct(d) };
    }

    /// <summary>The unit vector pointing to the right of the curve's direction at the point, in plan.</summary>
    private static XYZ RightAt(Curve c, XYZ p) =>
        c.ComputeDerivatives(c.Project(p).Parameter, false).BasisX.CrossProduct(XYZ.BasisZ).Normalize();

    private static List<XYZ> SidePoints(Wall wall, bool tessellated, int side)
    {
        var c = ((LocationCurve)wall.Location).Curve;
        var pnts = tessellated ? c.Tessellate() : new List<XYZ> { c.GetEndPoint(0), c.GetEndPoint(1) };
        return pnts.Select(p => p + RightAt(c, p) * (side * wall.Width / 2)).ToList();
    }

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
