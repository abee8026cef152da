/*
 * Builds padded 3D axis-aligned boxes (RTree rectangles) around Revit and EnvTopo geometry and
 * loads them into R-trees for spatial lookup. Each GetRectangle overload except the BoundingBoxXYZ
 * one reduces its input to a list of EnvPoint, directly or through XYZ points, line end points or
 * curve tessellation. The EnvPoint-list overload then takes the min and max on each axis and
 * widens them by the tolerance. The GetTree overloads add each element with its box as the key,
 * and GetTreeGeneric reads a BoundingBox property by reflection instead.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EnvTopo.GeometryEntities;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;
using RTree;
using Rectangle = RTree.Rectangle;
using Settings = EnvTopo.GeometryEntities.Settings;

namespace EnvTopo.Entities.RectangleCreatorNS;

public partial class RectangleCreator : IRectangleCreator
{
    /// <summary>
    /// Each axis minimum is lowered and maximum raised by tolerance, so X values 1 and 3 with 0.001
    /// give 0.999 to 3.001. An empty list makes LINQ Min throw InvalidOperationException. When
    /// isFlat is set, the Z range comes from FlatMinZ and FlatMaxZ instead of the points.
    /// </summary>
    public Rectangle GetRectangle(IList<EnvPoint> points, double tolerance = 0.001, bool isFlat = false)
    {
        var minX = points.Min(s => s.X) - tolerance;
        var minY = points.Min(s => s.Y) - tolerance;
        var minZ = isFlat ? FlatMinZ : points.Min(s => s.Z) - tolerance;
        var maxX = points.Max(s => s.X) + tolerance;
        var maxY = points.Max(s => s.Y) + tolerance;
        var maxZ = isFlat ? FlatMaxZ : points.Max(s => s.Z) + tolerance;
        
        // The RTree constructor takes the X and Y pairs before the Z pair, and the double-to-float
        // casts drop precision.
        return new Rectangle((float) minX, (float) minY, (float) maxX, (float) maxY, (float) minZ, (float) maxZ);
    }

    /// <summary>
    /// A single point yields a cube whose side is twice the tolerance.
    /// </summary>
    public Rectangle GetRectangle(EnvPoint point, double tolerance = 0.001, bool isFlat = false)
    {
        return GetRectangle(new List<EnvPoint>{point}, tolerance, isFlat);
    }
    
    /// <summary>
    /// The box is copied as is, with no tolerance padding and no flat Z range.
    /// </summary>
    public Rectangle GetRectangle(BoundingBoxXYZ bBox)
    {
        return new Rectangle(
            (float)bBox.Min.X,
            (float)bBox.Min.Y,
            (float)bBox.Max.X,
            (float)bBox.Max.Y,
            (float)bBox.Min.Z,
            (float)bBox.Max.Z
        );
    }

    public Rectangle GetRectangle(IList<XYZ> points, double tolerance = 0.001, bool isFlat = false)
    {
        return GetRectangle(points.Select(s => s.ToEnvPoint()).ToList(), tolerance, isFlat);
    }
    
    public Rectangle GetRectangle(XYZ point, double tolerance = 0.001, bool isFlat = false)
    {
        return GetRectangle(new List<XYZ>{point}, tolerance, isFlat);
    }

    public Rectangle GetRectangle(IList<EnvLine> lines, double tolerance = 0.001, bool isFlat = false)
    {
        // Collects both end points (indices 0 and 1) of each line.
        var points = lines
            .SelectMany(s => Enumerable.Range(0, 2)
                .Select(s.GetEndPoint))
            .ToList();

        return GetRectangle(points, tolerance, isFlat);
    }
    
    public Rectangle GetRectangle(EnvLine line, double tolerance = 0.001, bool isFlat = false)
    {
        return GetRectangle(new List<EnvLine>{line}, tolerance, isFlat);
    }

    public Rectangle GetRectangle(Curve border, double tolerance = 0.001, bool isFlat = false)
    {
        // Tessellation gives points along the curve, so the box covers its bends and not just its
        // two ends.
        var points = border.Tessellate();
        return GetRectangle(points, tolerance, isFlat);
    }

    public RTree<EnvLine> GetTree(IList<EnvLine> lines, double tolerance = 0.001)
    {
        var tree = new RTree<EnvLine>();
        foreach (var line in lines)
        {
            // Each box is padded with Settings.DefaultTolerance and uses Settings.IsTrue as the
            // flat flag.
            var recatngle = GetRectangle(line, Settings.DefaultTolerance, Settings.IsTrue);
            tree.Add(recatngle, line);
        }

        return tree;
    }
    
    public RTree<Curve> GetTree(IList<Curve> curves, double tolerance = 0.001)
    {
        var tree = new RTree<Curve>();
        foreach (var curve in curves)
        {
            var recatngle = GetRectangle(curve, Settings.DefaultTolerance, Settings.IsTrue);
            tree.Add(recatngle, curve);
        }

        return tree;
    }

    public RTree<XYZ> GetTree(IList<XYZ> points, double tolerance = 0.001)
    {
        var tree = new RTree<XYZ>();
        foreach (var point in points)
        {
            var recatngle = GetRectangle(point, Settings.DefaultTolerance, Settings.IsTrue);
            tree.Add(recatngle, point);
        }

        return tree;
    }
    
    public RTree<EnvPoint> GetTree(IList<EnvPoint> points, double tolerance = 0.001)
    {
        var tree = new RTree<EnvPoint>();
        foreach (var point in points)
        {
            tree.Add(GetRectangle(point, Settings.DefaultTolerance, Settings.IsTrue), point);
        }

        return tree;
    }

    public RTree<T> GetTreeGeneric<T>(IList<T> elements)
    {
        var tree = new RTree<T>();
        // Only a public instance property named BoundingBox is found; a type without one makes the
        // method return null rather than an empty tree.
        var propInfo = typeof(T).GetProperty("BoundingBox");
        
        if (propInfo == null)
            return null;

        foreach (var element in elements)
        {
            // Elements whose property value is null or not an RTree Rectangle are skipped without
            // error.
            if (propInfo.GetValue(element) is Rectangle bb)
            {
                tree.Add(bb, element);
            }
        }
        
        return tree;
    }
}
