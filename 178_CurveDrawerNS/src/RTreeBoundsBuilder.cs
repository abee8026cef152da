/*
 * Builds axis-aligned RTree rectangles around Revit points, curves and bounding boxes, and RTree
 * indexes over lists of them. The point and curve overloads funnel into the point-list version,
 * which pads the min and max of each axis by the tolerance; curves contribute their tessellated
 * points. The generic overload instead reads a ready-made Rectangle from a property found by
 * reflection.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rectangle = RTree.Rectangle;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

class RTreeBoundsBuilder : IRTreeBuilder
{
    public RTreeBoundsBuilder()
    {
    }
    public Rectangle BuildIndex(IList<XYZ> points, double tolerance = 0.001, bool flat = false)
    {
        // Pads each side. For example, points (1,2,3) and (4,5,6) with tolerance 0.001 give X
        // 0.999–4.001, Y 1.999–5.001 and Z 2.999–6.001. An empty list makes Min throw.
        var minX = points.Min(_ => _.X) - tolerance;
        var minY = points.Min(_ => _.Y) - tolerance;
        // flat ignores the points' Z and fixes the Z range to 0–1, so all flat rectangles overlap
        // in Z.
        var minZ = flat ? 0 : points.Min(_ => _.Z) - tolerance;
        var maxX = points.Max(_ => _.X) + tolerance;
        var maxY = points.Max(_ => _.Y) + tolerance;
        var maxZ = flat ? 1 : points.Max(_ => _.Z) + tolerance;
        // Coordinates are narrowed to float, and the constructor takes the X and Y extents before
        // the Z extents.
        var rectangle = new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
        return rectangle;
    }
    public Rectangle BuildIndex(BoundingBoxXYZ box)
    {
        var rectangle = new Rectangle((float)box.Min.X, (float)box.Min.Y, (float)box.Max.X, (float)box.Max.Y, (float)box.Min.Z, (float)box.Max.Z);
        return rectangle;
    }
    public Rectangle BuildIndex(XYZ point, double tolerance = 0.001, bool flat = false)
    {
        var rectangle = BuildIndex(new List<XYZ> { point }, tolerance, flat);
        return rectangle;
    }
    public Rectangle BuildIndex(Curve curve, double tolerance = 0.001, bool flat = false)
    {
        var points = curve.Tessellate();
        var rectangle = BuildIndex(points, tolerance, flat);
        return rectangle;
    }
    public RTree<Curve> BuildIndex(IList<Curve> curves, double tolerance = 0.001)
    {
        var tree = new RTree<Curve>();
        foreach (var curve in curves)
        {
            var rectangle = BuildIndex(curve, tolerance);
            tree.Add(rectangle, curve);
        }
        return tree;
    }
    public RTree<XYZ> BuildIndex(IList<XYZ> points, double tolerance = 0.001)
    {
        var tree = new RTree<XYZ>();
        foreach (var point in points)
        {
            var rectangle = BuildIndex(point, tolerance);
            tree.Add(rectangle, point);
        }
        return tree;
    }
    public RTree<T> BuildIndex<T>(IList<T> items)
    {
        var tree = new RTree<T>();
        var type = typeof(T);
        var property = type.GetProperty(StringCache.cwc(1629213334));
        // A type without the property yields null instead of an empty tree. Items whose property
        // is not a Rectangle are skipped.
        if (property == null) return null;
        foreach (var item in items)
        {
            var rectangle = property.GetValue(item) as Rectangle;
            if (rectangle == null) continue;
            tree.Add(rectangle, item);
        }
        return tree;
    }
}
