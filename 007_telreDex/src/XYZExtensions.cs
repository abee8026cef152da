using Autodesk.Revit.DB;

public static class XYZExtensions
{
    /// <summary>
    /// A new point with the same coordinates.
    /// </summary>
    public static XYZ Clone(this XYZ p) => new XYZ(p.X, p.Y, p.Z);

    /// <summary>
    /// The point dropped onto the plane Z = 0.
    /// </summary>
    public static XYZ Z00(this XYZ p) => new XYZ(p.X, p.Y, 0.0);
}
