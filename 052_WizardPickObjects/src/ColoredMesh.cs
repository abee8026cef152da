/*
 * Bundles a Revit mesh with one normal and one color that all its vertices share when drawn.
 */
using Autodesk.Revit.DB;

internal sealed class ColoredMesh
{
    public Mesh Geometry;
    public XYZ Normal;
    public ColorWithTransparency Color;

    public ColoredMesh(Mesh mesh, XYZ normalInAnyPoint, ColorWithTransparency color)
    {
        Geometry = mesh;
        Normal = normalInAnyPoint;
        Color = color;
    }
}
