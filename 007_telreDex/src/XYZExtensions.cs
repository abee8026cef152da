using Autodesk.Revit.DB;

// Clone(this XYZ) is 190's GeometryHelpers.Clone.
public static class XYZExtensions
{
    /// <summary>
    /// The point dropped onto the plane Z = 0.
    /// </summary>
    public static XYZ Z00(this XYZ p) => new XYZ(p.X, p.Y, 0.0);
}
