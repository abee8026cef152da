using Autodesk.Revit.DB;

// The coordinate helpers the wall editor's recalculator names (axes, unbound lines, projection
// along a line onto a plane), which no part holds.
public static partial class GeometryHelpers
{
    /// <summary>The model's X axis.</summary>
    public static XYZ AxeX => XYZ.BasisX;

    /// <summary>The model's Y axis.</summary>
    public static XYZ AxeY => XYZ.BasisY;

    /// <summary>The model's origin.</summary>
    public static XYZ Origin => XYZ.Zero;

    /// <summary>The coordinate system with the given origin and X and Y axes (Z = X × Y).</summary>
    public static Transform Axe(XYZ origin, XYZ axeX, XYZ axeY) => new Transform(Transform.Identity)
    {
        Origin = origin, BasisX = axeX, BasisY = axeY, BasisZ = axeX.CrossProduct(axeY)
    };

    /// <summary>The up line standing on the X axis at x: the normal of the horizontal X line there.</summary>
    public static Line Nrm_X_HLine(double x) => Line.CreateBound(new XYZ(x, 0, 0), new XYZ(x, 0, 1));

    /// <summary>
    /// The point moved along the unbound line's direction onto the plane; null when the line runs
    /// parallel to the plane.
    /// </summary>
    public static XYZ proj_OnUnbound_onPlane(XYZ point, Line unbound, Plane plane) =>
        LinePlaneIntersection(Line.CreateBound(point, point + unbound.Direction), plane, out _);

    /// <summary>The plane through the coordinate system's origin, spanned by its X and Y axes.</summary>
    public static Plane to_plane(this Transform axe) => Plane.CreateByOriginAndBasis(axe.Origin, axe.BasisX, axe.BasisY);

    /// <summary>The line's unbound clone: same origin and direction, no ends.</summary>
    public static Line Unbound(Line line) => Line.CreateUnbound(line.Origin, line.Direction);

    /// <summary>A new point with the same coordinates.</summary>
    public static XYZ XYZNew(XYZ p) => new XYZ(p.X, p.Y, p.Z);
}
