/*
 * Converts Revit points, curves and bounding boxes, and CGAL points, segments and triangles, into
 * float RTree rectangles, and builds R-trees of curves, of points, or of any type with a
 * BoundingBox property. Point-based bounds pad each axis by a margin. With flattenZ, and for every
 * 2D input, the Z range is fixed at 0 to 1. Curve bounds are computed from tessellated points, so
 * they enclose the tessellation vertices.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class SpatialIndexBuilder : SpatialBoundsFactory
{
    /// <summary>
    /// For example, points (0,0,5) and (2,3,7) with area 0.5 give X -0.5..2.5, Y -0.5..3.5 and Z
    /// 4.5..7.5, or Z 0..1 when flattenZ is set. An empty list makes Min throw
    /// InvalidOperationException.
    /// </summary>
    public RTree.Rectangle GetBoundsFromPoints(IList<XYZ> points, double area, bool flattenZ)
    {
        var minX = points.Min(p => p.X) - area;
        var minY = points.Min(p => p.Y) - area;
        var minZ = flattenZ ? 0 : points.Min(p => p.Z) - area;
        var maxX = points.Max(p => p.X) + area;
        var maxY = points.Max(p => p.Y) + area;
        var maxZ = flattenZ ? 1 : points.Max(p => p.Z) + area;
        // The constructor takes X and Y bounds first and Z last, and narrowing to float loses
        // precision on large coordinates.
        var rectangle = new RTree.Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
        return rectangle;
    }

    public RTree.Rectangle GetBoundsFromBox(BoundingBoxXYZ boundingBox)
    {
        // Min and Max are used as stored, with no padding added.
        var rectangle = new RTree.Rectangle((float)boundingBox.Min.X, (float)boundingBox.Min.Y, (float)boundingBox.Max.X, (float)boundingBox.Max.Y, (float)boundingBox.Min.Z, (float)boundingBox.Max.Z);
        return rectangle;
    }

    public RTree.Rectangle GetBoundsFromPoint(XYZ point, double area, bool flattenZ)
    {
        return GetBoundsFromPoints(new List<XYZ>() { point }, area, flattenZ);
    }

    public RTree.Rectangle GetBoundsFromCurve(Curve curve, double area, bool flattenZ)
    {
        var points = curve.Tessellate();
        return GetBoundsFromPoints(points, area, flattenZ);
    }

    public RTree.RTree<Curve> BuildCurveTree(IList<Curve> edges, double area)
    {
        RTree.RTree<Autodesk.Revit.DB.Curve> rtree = new RTree.RTree<Curve>();
        foreach (var edge in edges)
        {
            // Every edge gets a fixed 0.001 margin whatever area is passed, and it keeps its real
            // Z extent.
            var edgeBoundingBox = GetBoundsFromCurve(edge, 0.001, false);
            rtree.Add(edgeBoundingBox, edge);
        }
        return rtree;
    }

    public RTree.RTree<XYZ> BuildCurveTree(IList<XYZ> points, double area)
    {
        RTree.RTree<XYZ> rtree = new();
        foreach (var point in points)
        {
            // Each point becomes a box about 0.002 wide on every axis, including Z.
            var boundingBox = GetBoundsFromPoint(point, 0.001, false);
            rtree.Add(boundingBox, point);
        }
        return rtree;
    }

    public RTree.RTree<T> BuildTreeFromBoundsProperty<T>(IList<T> elements)
    {
        var rtree = new RTree.RTree<T>();

        // The property is looked up by reflection. If T has no public BoundingBox, the method
        // returns null instead of a tree, so callers must check for it.
        var property = typeof(T).GetProperty("BoundingBox");
        if (property is null)
            return null;
        foreach (var element in elements)
        {
            var boundingBox = property.GetValue(element) as RTree.Rectangle;
            // Elements whose value is null or is not an RTree.Rectangle are left out without any
            // error.
            if (boundingBox is not null)
                rtree.Add(boundingBox, element);
        }
        return rtree;
    }

    public RTree.Rectangle GetBoundingBox(CGALDotNetGeometry.Numerics.Point2d point, double area = 0.001)
    {
        // With the default area, point (1,2) gives X 0.999..1.001, Y 1.999..2.001 and Z 0..1.
        return new RTree.Rectangle((float)(point.x - area), (float)(point.y - area), (float)(point.x + area), (float)(point.y + area), 0, 1);
    }

    public RTree.Rectangle GetBoundingBox(CGALDotNetGeometry.Shapes.Segment2d segment, double area)
    {
        var points = new[] { segment.A, segment.B };
        return GetBoundingBox(points, area);
    }

    public RTree.Rectangle GetBoundingBox(CGALDotNetGeometry.Shapes.Triangle3d triangle, double area)
    {
        var points = new[] { triangle.A, triangle.B, triangle.C };
        return GetBoundingBox(points, area);
    }

    public RTree.Rectangle GetBoundingBox(CGALDotNetGeometry.Shapes.Segment3d segment, double area)
    {
        var points = new[] { segment.A, segment.B };
        return GetBoundingBox(points, area);
    }

    private RTree.Rectangle GetBoundingBox(CGALDotNetGeometry.Numerics.Point3d[] points, double area)
    {
        var minX = points.Min(p => p.x);
        var minY = points.Min(p => p.y);
        var maxX = points.Max(p => p.x);
        var maxY = points.Max(p => p.y);
        var minZ = points.Min(p => p.z);
        var maxZ = points.Max(p => p.z);
        // Unlike the 2D overload, this one pads Z by area as well.
        return new RTree.Rectangle((float)(minX - area), (float)(minY - area), (float)(maxX + area), (float)(maxY + area), (float)(minZ - area), (float)(maxZ + area));
    }

    private RTree.Rectangle GetBoundingBox(CGALDotNetGeometry.Numerics.Point2d[] points, double area)
    {
        var minX = points.Min(p => p.x);
        var minY = points.Min(p => p.y);
        var maxX = points.Max(p => p.x);
        var maxY = points.Max(p => p.y);
        return new RTree.Rectangle((float)(minX - area), (float)(minY - area), (float)(maxX + area), (float)(maxY + area), 0, 1);
    }
}
