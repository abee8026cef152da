/*
 * Declares an abstract provider of analysis geometry whose subclasses supply meshes, points,
 * element, offset, name and unit. The base class derives a value range from the Z coordinates of
 * the mesh vertices.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal abstract class AnalysisSource
{
    public abstract IList<Mesh> GetMeshes();

    public abstract IList<XYZ> GetPoints();

    public abstract Element GetElement();

    public abstract double GetOffset();

    public abstract string GetName();

    public abstract string GetUnit();

    protected AnalysisSource()
    {
    }

    public (double, double) GetValueRange()
    {
        var meshes = GetMeshes();
        return GetValueRange(meshes);
    }

    /// <summary>
    /// Takes the lowest and highest Z over the vertices of all meshes together. Min and Max throw
    /// when there are no vertices, including for an empty mesh list.
    /// </summary>
    private (double, double) GetValueRange(IList<Mesh> meshes)
    {
        var points = meshes.SelectMany(x => x.Vertices).ToList();
        var min = points.Min(x => x.Z);
        var max = points.Max(x => x.Z);
        return (min, max);
    }
}
