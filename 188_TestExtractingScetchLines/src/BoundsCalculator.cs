/*
 * Computes axis-aligned bounding boxes for Revit geometry and grows each box by the constructor's
 * indent on every side. Triangles, faces and curves are first reduced to points: triangle
 * vertices, triangulated face vertices or tessellated curve points. Those points go to
 * GetBoundingBoxFromPoints, which takes the per-axis minimum and maximum. The tree builders insert
 * each curve or face into an RTree under its box. Coordinates are cast to float, so the boxes
 * carry single precision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTree;
using Autodesk.Revit.DB;

internal sealed class BoundsCalculator
{
    /// <summary>
    /// Margin subtracted from every minimum and added to every maximum; e.g. indent 0.5 with X
    /// values 1 and 3 gives an X range of 0.5 to 3.5.
    /// </summary>
    private readonly float _indent;

    public BoundsCalculator(float indent)
    {
        _indent = indent;
    }

    /// <summary>
    /// Get the BoundingBox of a Triangle element.
    /// </summary>
    public Rectangle Get(MeshTriangle element)
    {
        // A mesh triangle has exactly three vertices, so indices 0, 1 and 2 cover all of them.
        var vertices = Enumerable.Range(0, 3).Select(element.get_Vertex).ToList();
        var rect = GetBoundingBoxFromPoints(vertices);

        return rect;
    }

    /// <summary>
    /// Get the BoundingBox of a Triangle element.
    /// </summary>
    public Rectangle Get(IList<Face> element)
    {
        // Vertices of all faces are merged, so the result is one box enclosing every face in the
        // list.
        IList<XYZ> vertices = GetTriangleVertices(element);
        var rect = GetBoundingBoxFromPoints(vertices);
        return rect;
    }

    private IList<XYZ> GetTriangleVertices(IList<Face> input)
    {
        return input.SelectMany(x => x.Triangulate().Vertices).ToList();
    }

    /// <summary>
    /// Get the BoundingBox of a UV element.
    /// </summary>
    public Rectangle Get(IList<UV> element)
    {
        // Unlike the other overloads, an empty list yields null instead of letting Min throw.
        if (!element.Any())
        {
            return null;
        }
        // U is used as the X axis and V as the Y axis.
        float minLefts = (float) (element.Min(l => l.U) - _indent);
        float maxRights = (float) (element.Max(r => r.U) + _indent);
        float minBottoms = (float) (element.Min(b => b.V) - _indent);
        float maxTops = (float) (element.Max(t => t.V) + _indent);
        // UV points have no depth, so the Z range is fixed at 0 to 1.
        return new Rectangle(minLefts, minBottoms,
            maxRights, maxTops,
            0, 1);
    }

    /// <summary>
    /// Get the bounding box of a list of XYZ. The min and max XYZ define the outline.
    /// </summary>
    public Outline Get(IList<XYZ> element)
    {
        // Builds a Revit Outline rather than an RTree Rectangle; values pass through float before
        // returning to XYZ doubles. An empty list throws from Min.
        float minLefts = (float) (element.Min(l => l.X) - _indent);
        float maxRights = (float) (element.Max(r => r.X) + _indent);
        float minBottoms = (float) (element.Min(b => b.Y) - _indent);
        float maxTops = (float) (element.Max(t => t.Y) + _indent);
        float minClose = (float)(element.Min(t => t.Z) - _indent);
        float maxFar = (float)(element.Max(t => t.Z) + _indent);
        XYZ lb = new XYZ(minLefts, minBottoms, minClose);
        XYZ rt = new XYZ(maxRights, maxTops, maxFar);
        return new Outline(lb, rt);
    }

    public RTree<Curve> GetTreeFromCurves(IList<Curve> input)
    {
        var result = new RTree<Curve>();
        foreach (var curve in input)
        {
            // Each curve is indexed under the box of its own tessellated points.
            result.Add(Get(curve), curve);
        }

        return result;
    }

    public RTree<Face> GetTreeFromFace(IList<Face> input)
    {
        var result = new RTree<Face>();
        
        foreach (var curve in input)
        {
            var box = Get(curve);
            result.Add(box, curve);
        }

        return result;
    }

    private Rectangle Get(Face input)
    {
        // A face's box comes from the vertices of its triangulated mesh.
        return GetBoundingBoxFromPoints(input.Triangulate().Vertices);
    }

    public Rectangle Get(IList<Curve> element)
    {
        // Tessellations of all curves are flattened into one point list, so the box covers the
        // whole set.
        var flattenPoints = element.SelectMany(x => x.Tessellate()).ToList();
        var rect = GetBoundingBoxFromPoints(flattenPoints);
        return rect;
    }

    public Rectangle Get(XYZ input)
    {
        // A single point gives a box 2 × indent wide on each axis; with indent 0 the box has no
        // extent.
        return GetBoundingBoxFromPoints(new List<XYZ>() { input });
    }

   /// <summary>
    /// Gets a rectangle from a list of points. The min and max points define the rectangle.
    /// </summary>
    public Rectangle GetBoundingBoxFromPoints(IList<XYZ> element)
    {
        // An empty list makes LINQ Min throw InvalidOperationException, so callers must pass at
        // least one point.
        float minLefts = (float)(element.Min(l => l.X) - _indent);
        float maxRights = (float)(element.Max(r => r.X) + _indent);
        float minBottoms = (float)(element.Min(b => b.Y) - _indent);
        float maxTops = (float)(element.Max(t => t.Y) + _indent);
        float minxBehind = (float)(element.Min(b => b.Z) - _indent);
        float maxInFront = (float)(element.Max(b => b.Z) + _indent);
        var result = new Rectangle(minLefts, minBottoms, maxRights, maxTops, minxBehind, maxInFront);
        return result;
    }

    /// <summary>
    /// Get the BoundingBox of a Curve from its tessellated points.
    /// </summary>
    public Rectangle Get(Curve element)
    {
        var vertices = element.Tessellate();
        var result = GetBoundingBoxFromPoints(vertices);
        return result;
    }
}
