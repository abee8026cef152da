/*
 * Holds a triangle's three vertices with a slope computed beforehand, and can turn them into a
 * Revit TessellatedFace with a given material.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class SlopedFace
{
    private readonly IList<XYZ> vertices;
    private double slope;

    public SlopedFace(IList<XYZ> vertices, double slope)
    {
        this.vertices = vertices;
        SetSlope(slope);
    }

    public SlopedFace(MeshTriangle triangle, double slope)
    {
        vertices = Enumerable.Range(0, 3).Select(i => triangle.get_Vertex(i)).ToList();
        SetSlope(slope);
    }

    public IList<XYZ> GetVertices()
    {
        // Returns a copy, so callers cannot change the stored vertices.
        return vertices.ToList();
    }

    public double GetSlope()
    {
        return slope;
    }

    private void SetSlope(double value)
    {
        slope = value;
    }

    public TessellatedFace CreateTessellatedFace(ElementId materialId)
    {
        try
        {
            return new TessellatedFace(vertices, materialId);
        }
        catch
        {
            return null;
        }
    }
}
