/*
 * Wraps points, lines, curves and Revit bounding boxes in padded 3D float rectangles and loads
 * them into RTree spatial indexes. Every padded ComputeBounds overload ends in the EnvPoint-list
 * version: XYZ values are turned into EnvPoint, lines and curves are tessellated into points, and
 * single items are wrapped in one-element lists. Each BuildIndex call makes a fresh tree and adds
 * each item under its box, and nothing is shared between calls.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using RTree;
using System.Collections.Generic;
using System.Linq;
using Rectangle = RTree.Rectangle;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SpatialIndexBuilder : ISpatialIndexBuilder
{



    /// <summary>
    /// Takes the extremes over all points and pads each side by extend. An empty list makes the
    /// LINQ Min throw. With zIsZero the Z range is forced to 0..1, flattening everything to plan.
    /// Example: points (1,2,5) and (3,4,7) with extend 0.001 give X 0.999..3.001, Y 1.999..4.001,
    /// and Z 4.999..7.001, or 0..1 when flattened.
    /// </summary>
    public Rectangle ComputeBounds(IList<EnvPoint> p, double extend = 0.001, bool zIsZero = false)
    {
        
            double minX = p.Min(x => x.X) - extend;
            double minY = p.Min(y => y.Y) - extend;
            double minZ = zIsZero ? 0 : p.Min(z => z.Z) - extend;
            double maxX = p.Max(x => x.X) + extend;
            double maxY = p.Max(y => y.Y) + extend;
            double maxZ = zIsZero ? 1 : p.Max(z => z.Z) + extend;
            // The constructor takes both X and Y bounds before the Z pair. Padding keeps a single
            // point's box from having zero size, and the values are narrowed to float.
            return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
      


    }
    public Rectangle ComputeBounds(EnvPoint p, double extend = 0.001, bool zIsZero = false)
    {
        return ComputeBounds(new List<EnvPoint>() { p }, extend, zIsZero);
    }
    /// <summary>
    /// No padding is added, so a flat box stays flat.
    /// </summary>
    public Rectangle ComputeBounds(BoundingBoxXYZ p)
    {
        return new Rectangle(
            (float)p.Min.X,
            (float)p.Min.Y,
            (float)p.Max.X,
            (float)p.Max.Y,
            (float)p.Min.Z,
            (float)p.Max.Z);
    }
    public RTree.RTree<IRevitLine> BuildIndex(IList<EnvLine> p, double extend = 0.001)
    {

        // Unlike the IRevitLine overload, duplicates are not removed here, so a repeated line is
        // indexed twice.
        var tree = new RTree.RTree<IRevitLine>();
        foreach (var intersection in p)
        {
            tree.Add(ComputeBounds(intersection, extend), intersection);
        }
        return tree;


    }
    public Rectangle ComputeBounds(IList<XYZ> p, double extend = 0.001, bool zIsZero = false)
    {
        var xs = p.Select(x => new EnvPoint(x)).ToList();
        return ComputeBounds(xs, extend, zIsZero);


    }
    public Rectangle ComputeBounds(XYZ p, double extend = 0.001, bool zIsZero=false)
    {
        return ComputeBounds(new List<XYZ>() { p }, extend,zIsZero);
    }
    public Rectangle ComputeBounds(IList<IRevitLine> p, double extend = 0.001, bool zIsZero = false)
    {
        var xs = p.SelectMany(x => x.Tessellate()).ToList();
        return ComputeBounds(xs, extend, zIsZero);
    }
    public Rectangle ComputeBounds(IRevitLine p, double extend = 0.001, bool zIsZero = false)
    {
        return ComputeBounds(new List<IRevitLine>() { p }, extend, zIsZero);
    }
    public Rectangle ComputeBounds(Curve p, double extend = 0.001, bool zIsZero = false)
    {
        var pts = p.Tessellate();
        return ComputeBounds(pts, extend, zIsZero);
    }
    public RTree.RTree<IRevitLine> BuildIndex(IList<IRevitLine> p, double extend = 0.001)
    {

        var tree = new RTree.RTree<IRevitLine>();
        // ToHashSet drops duplicates so each line is indexed once.
        foreach (var intersection in p.ToHashSet())
        {
            var rect = ComputeBounds(intersection, extend);
            tree.Add(rect, intersection);



        }
        return tree;


    }
    public RTree.RTree<SlabShapeVertex> BuildIndex(IList<SlabShapeVertex> p, double extend = 0.001)
    {

        var tree = new RTree.RTree<SlabShapeVertex>();
        // Duplicates are dropped, and each vertex is boxed around its Position point alone.
        foreach (var vertex in p.ToHashSet())
        {
            var rect = ComputeBounds(vertex.Position, extend);
           
            tree.Add(rect, vertex);

       

        }
        return tree;


    }
    public RTree.RTree<Curve> BuildIndex(IList<Curve> p, double extend = 0.001)
    {

        var tree = new RTree.RTree<Curve>();
        // Each curve is boxed from its tessellated points.
        foreach (var curve in p)
        {
            var rect = ComputeBounds(curve, extend);
            tree.Add(rect, curve);



        }
        return tree;


    }
  
    public RTree.RTree<XYZ> BuildIndex(IList<XYZ> p, double extend = 0.001)
    {

        var tree = new RTree.RTree<XYZ>();
        foreach (var pt in p)
        {
            var rect = ComputeBounds(pt, extend);
            tree.Add(rect, pt);



        }
        return tree;


    }


    public RTree.RTree<ITriangle> BuildIndex(IList<ITriangle> p, double extend = 0.001)
    {

        var tree = new RTree.RTree<ITriangle>();
        foreach (var intersection in p)
        {
            // Extend is ignored, and the triangle's own Rectangle is used as is.
            tree.Add(intersection.Rectangle, intersection);
        }
        return tree;


    }
    public RTree.RTree<EnvPoint> BuildIndex(IList<EnvPoint> p, double extend = 0.001)
    {

        var tree = new RTree.RTree<EnvPoint>();
        foreach (var intersection in p)
        {
            tree.Add(ComputeBounds(intersection, extend), intersection);
        }
        return tree;


    }
    public RTree.RTree<T> BuildIndex<T>(IList<T> p)
    {
        var tree = new RTree.RTree<T>();
        // Reflection looks up a property named Rectangle. If T has none, the method returns null
        // rather than an empty tree, so callers must check for null.
        var fieldInfo = typeof(T).GetProperty("Rectangle");
        if (fieldInfo == null)
        {
            return null;
        }
        foreach (var intersection in p)
        {
            var rect = fieldInfo.GetValue(intersection) as Rectangle;
            // Items whose property is null or not an RTree.Rectangle are skipped. The object cast
            // compares references and bypasses any == operator that Rectangle might define.
            if ((object)rect != null)
            {
                tree.Add(rect, intersection);
            }
        }
        return tree;

    }


   
}
