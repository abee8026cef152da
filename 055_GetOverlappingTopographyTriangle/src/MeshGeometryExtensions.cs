/*
 * Gathers small Revit and g3 geometry helpers used for topography work. These cover tolerance
 * comparisons, moving Z values of points, curves and loops, and removing duplicate points by
 * rounded Z. Other helpers convert a Revit Mesh into a g3 DMesh3 and build an RTree rectangle from
 * point extents. The rest test whether a point lies inside a triangle in plan and compute a
 * triangle normal.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class MeshGeometryExtensions
{
    public static bool IsWithin(double a, double b)
    {
        // Strict comparison: IsWithin(0.5, 0.5) is false.
        return b > Math.Abs(a);
    }

    public static bool IsWithinTolerance(double a, double b, double x)
    {
        bool y = IsWithin(b - a, x);
        return y;
    }

    public static int CompareWithTolerance(double a, double b, double x)
    {
        // Example: a=1.0, b=1.05, x=0.1 gives 0; a=1.0, b=1.2 gives -1.
        int y = IsWithinTolerance(a, b, x) ? 0 : a < b ? -1 : 1;
        return y;
    }

    public static int CompareVertices(XYZ a, XYZ b, double x)
    {
        // Orders vertices by X, then Y, then Z; a later axis is checked only when the earlier ones
        // tie within x.
        int index = CompareWithTolerance(a.X, b.X, x);
        if (index.Equals(0))
        {
            index = CompareWithTolerance(a.Y, b.Y, x);
            if (index.Equals(0))
            {
                index = CompareWithTolerance(a.Z, b.Z, x);
            }
        }
        return index;
    }

    public static XYZ RoundCoordinates(this XYZ a, int i)
    {
        XYZ p = new XYZ(Math.Round(a.X, i), Math.Round(a.Y, i), Math.Round(a.Z, i));
        return p;
    }

    public static XYZ SetZ(this XYZ a, double x)
    {
        return new XYZ(a.X, a.Y, x);
    }

    public static List<XYZ> SetAllZ(this List<XYZ> a, double x)
    {
        return a.Select(c => c.SetZ(x)).ToList();
    }

    public static Curve FlattenCurveToZero(this Curve a)
    {
        // Moves the whole curve so that its start point lands at Z=0; on a sloped curve, the end
        // keeps its height difference.
        return a.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * -a.GetEndPoint(0).Z));
    }

    public static Curve SetCurveElevation(this Curve a, double z)
    {
        // Example: start Z=3, z=10 translates by +7 along Z.
        return a.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (z - a.GetEndPoint(0).Z)));
    }

    public static CurveLoop ZeroLoopElevation(this CurveLoop a, double x)
    {
        return CurveLoop.CreateViaTransform(a, Transform.CreateTranslation(XYZ.BasisZ * -a.First().GetEndPoint(0).Z));
    }

    public static CurveLoop SetLoopElevation(this CurveLoop a, double z)
    {
        return CurveLoop.CreateViaTransform(a, Transform.CreateTranslation(XYZ.BasisZ * (z - a.First().GetEndPoint(0).Z)));
    }

    public static Mesh GetTopographyMesh(this TopographySurface a)
    {
        return a.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;
    }

    public static BoundingBoxXYZ ExpandBox(this BoundingBoxXYZ a, double x, double y, double z)
    {
        // Changes the given box itself. Each side moves out by x, y, z, so the box grows by twice
        // those amounts overall.
        a.Min -= new XYZ(x, y, z);
        a.Max += new XYZ(x, y, z);
        return a;
    }

    public static List<XYZ> DistinctRounded(this List<XYZ> a, int index)
    {
        // X and Y are matched exactly and only Z is rounded. The first point of each group is
        // kept.
        return a.GroupBy(c => new { d = c.X, z = c.Y, v = Math.Round(c.Z, index) }).Select(d => d.First()).ToList();
    }

    public static List<XYZ> DistinctRoundedList(this IList<XYZ> a, int index)
    {
        return a.GroupBy(c => new { d = c.X, z = c.Y, v = Math.Round(c.Z, index) }).Select(d => d.First()).ToList();
    }

    public static List<XYZ> DistinctRoundedSorted(this IEnumerable<XYZ> a, int index)
    {
        // Within each group, the point with the lowest Z is kept. Example: (1,2,3.004) and
        // (1,2,3.001) with index 2 both round to Z 3.00, and 3.001 is kept.
        return a.GroupBy(c => new { d = c.X, z = c.Y, v = Math.Round(c.Z, index) }).Select(d => d.OrderBy(c => c.Z)).Select(d => d.First()).ToList();
    }

    public static Vector3d ToVector3d(this XYZ a)
    {
        return new Vector3d(a.X, a.Y, a.Z);
    }

    public static XYZ ToXYZ(this Vector3d a)
    {
        return new XYZ(a.x, a.y, a.z);
    }

    public static Vector3d WithZ(this Vector3d a, double x)
    {
        return new Vector3d(a.x, a.y, x);
    }

    public static DMesh3 ToDMesh3(this Mesh a)
    {
        IList<Vector3d> vertices = Vertices(a);
        IList<Index3i> index = Index(a);
        // The vertex order is kept, so Revit triangle indices map directly to g3 vertex ids. No
        // normals or triangle groups are passed.
        return DMesh3Builder.Build<Vector3d, Index3i, Vector3d>(vertices, index, null, null);
    }

    private static IList<Vector3d> Vertices(Mesh a)
    {
        return a.Vertices.Select(x => x.ToVector3d()).ToList();
    }

    private static IList<Index3i> Index(Mesh a)
    {
        return Enumerable.Range(0, a.NumTriangles).Select(x => a.get_Triangle(x)).Select(x => x.ToIndex3i()).ToList();
    }

    public static Index3i ToIndex3i(this MeshTriangle a)
    {
        var result = Enumerable.Range(0, 3).Select(x => a.get_Index(x)).ToList();
        // Revit's uint indices are cast to int.
        Index3i index = new Index3i((int)result[0], (int)result[1], (int)result[2]);
        return index;
    }

    public static RTree.Rectangle ToBoundingRectangle(this IEnumerable<XYZ> a, float x)
    {
        // Starts from inverted extremes, so that the first point sets every bound. "top" collects
        // the smallest Y and "bottom" the largest.
        float left = float.MaxValue;
        float top = float.MaxValue;
        float right = float.MinValue;
        float bottom = float.MinValue;
        foreach (XYZ p in a)
        {
            if (p.X < left)
            {
                left = (float)p.X;
            }
            if (p.Y < top)
            {
                top = (float)p.Y;
            }
            if (p.X > right)
            {
                right = (float)p.X;
            }
            if (p.Y > bottom)
            {
                bottom = (float)p.Y;
            }
        }
        RTree.Rectangle result = new RTree.Rectangle(left, top, right, bottom, 0f, 0f);
        return result;
    }

    public static bool IsInsideTriangle(this XYZ p, List<XYZ> triangle, out XYZ vertex)
    {
        vertex = null;
        XYZ triangle0 = triangle[0];
        XYZ triangle1 = triangle[1];
        XYZ triangle2 = triangle[2];
        // Matching is done in plan (Z set to 0). When the point matches a corner, that corner is
        // returned through vertex.
        if (p.SetZ(0.0).IsAlmostEqualTo(triangle0.SetZ(0.0)))
        {
            vertex = triangle0;
            return true;
        }
        if (p.SetZ(0.0).IsAlmostEqualTo(triangle1.SetZ(0.0)))
        {
            vertex = triangle1;
            return true;
        }
        if (p.SetZ(0.0).IsAlmostEqualTo(triangle2.SetZ(0.0)))
        {
            vertex = triangle2;
            return true;
        }
        else
        {
            // Each s is a 2D cross product that tells which side of one edge p lies on. Example:
            // corners (0,0),(1,0),(0,1) and p=(0.25,0.25) give s1=0.25, s2=0.5 and s3=0.25, all
            // positive, so p is inside. A zero, for a point on an edge, counts as inside. On this
            // path, vertex stays null.
            double s1 = (p.X - triangle1.X) * (triangle0.Y - triangle1.Y) - (triangle0.X - triangle1.X) * (p.Y - triangle1.Y);
            double s2 = (p.X - triangle2.X) * (triangle1.Y - triangle2.Y) - (triangle1.X - triangle2.X) * (p.Y - triangle2.Y);
            double s3 = (p.X - triangle0.X) * (triangle2.Y - triangle0.Y) - (triangle2.X - triangle0.X) * (p.Y - triangle0.Y);
            bool hasNeg = (s1 < 0) || (s2 < 0) || (s3 < 0);
            bool hasPos = (s1 > 0) || (s2 > 0) || (s3 > 0);
            return !(hasNeg && hasPos);
        }
    }

    public static XYZ GetTriangleNormal(this List<XYZ> points)
    {
        XYZ normal;

        if (points.Count < 3)
        {
            normal = null;
        }
        else
        {
            // The normal is (p0−p1)×(p2−p0), normalized. Its direction follows the point order.
            // Fewer than three points gives null.
            XYZ vector1 = points[0].Subtract(points[1]).Normalize();
            XYZ vector2 = points[2].Subtract(points[0]).Normalize();
            XYZ crossProduct = vector1.CrossProduct(vector2).Normalize();
            normal = crossProduct;
        }

        return normal;
    }
}
