/*
 * Answers coverage and area questions about triangles, viewed along a given direction. Each Merge
 * overload stores the document, builds a frame whose Z axis follows the direction, and moves the
 * triangles into it. The frame's origin sits one unit below the lowest point. The first overload
 * drops vertical triangles, indexes the rest in an R-tree and returns those that another triangle
 * covers from above, moved back to world coordinates. The second reports whether any triangle of
 * one set lies under one of another. The third sums areas, optionally of upward-facing loops only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class TriangleSurfaceCalculator : ITriangleMerger
{
    private readonly IEnvTransformer transformer;
    private readonly ISpatialIndexBuilder spatialIndexBuilder;
    private readonly IPartitioner partitioner;
    private Document document;

    public TriangleSurfaceCalculator(IEnvTransformer x, ISpatialIndexBuilder y, IPartitioner z)
    {
        transformer = x;
        spatialIndexBuilder = y;
        partitioner = z;
    }

    public IList<ITriangle> Merge(Document x, IList<ITriangle> y, EnvPoint z)
    {
        // Empty input or a zero direction gives an empty result rather than an exception.
        if (!y.Any())
        {
            return new List<ITriangle>();
        }

        if (IsZeroLength(z))
        {
            return new List<ITriangle>();
        }

        SetDocument(x);
        EnvPoint normalZ = z.Normalize();
        // Built from the normalised direction; null only when every coordinate is zero.
        EnvTransform transform = GetTransform(y, normalZ);

        if (transform == null)
        {
            return new List<ITriangle>();
        }

        IList<ITriangle> triangles = TransformIfIsNotIdentity(y, transform);
        // Vertical triangles are removed before indexing, so they neither count as covered nor
        // cover others.
        IList<ITriangle> correctTriangle = GetCorrectTriangle(triangles, transform);
        RTree.RTree<ITriangle> invalidTree = GetCheckTree(correctTriangle);
        IList<ITriangle> invalidTriangle = GetInvalidTriangle(correctTriangle, invalidTree);
        // The inverse maps the covered triangles back to the caller's coordinates.
        return TransformIfIsNotIdentity(invalidTriangle, transform.Inverse);
    }

    private IList<ITriangle> GetInvalidTriangle(IList<ITriangle> triangles, RTree.RTree<ITriangle> invalidTree)
    {
        // Tasks are created unstarted, one per partition, then all are started and awaited. Every
        // task queries the same tree.
        List<System.Threading.Tasks.Task<IList<ITriangle>>> task = GetSplitListsOfTriangle(triangles)
            .Select(listOfTriangle => new System.Threading.Tasks.Task<IList<ITriangle>>(() =>
                FindInvalidTriangles(listOfTriangle, invalidTree))).ToList();

        foreach (System.Threading.Tasks.Task<IList<ITriangle>> item in task)
        {
            item.Start();
        }

        System.Threading.Tasks.Task.WaitAll(task.ToArray());

        // Results are joined in partition order.
        return task.SelectMany(x => x.Result).ToList();
    }

    public bool Merge(Document x, IList<ITriangle> y, IList<ITriangle> z, EnvPoint a)
    {
        if (!y.Any())
        {
            return false;
        }

        SetDocument(x);
        List<ITriangle> ys = y.Concat(z).ToList();
        // Both sets share one frame, built over their union, with Z opposite to the given
        // direction.
        EnvTransform transform = GetTransform(ys, a.Negate());

        IList<ITriangle> ysNl = TransformIfIsNotIdentity(y, transform);
        IList<ITriangle> zNl = TransformIfIsNotIdentity(z, transform);

        return Update(ysNl, zNl);
    }

    public double Merge(Document x, IList<ITriangle> y, EnvPoint z, bool zz = true)
    {
        if (!y.Any())
        {
            return 0;
        }

        if (IsZeroLength(z))
        {
            return 0;
        }

        // Unlike the other overloads, the direction is not normalised here.
        SetDocument(x);
        EnvTransform transform = GetTransform(y, z);
        IList<ITriangle> yNl = TransformIfIsNotIdentity(y, transform);

        if (!zz)
        {
            // With zz false, the result is the plain sum of triangle areas in the frame.
            return GetAreaOfSurface(yNl);
        }

        IList<SurfaceLoop> surfaces = GetFinalSurfaces(yNl);
        // Only loops facing up, by their XY winding, keep their area.
        IList<SurfaceLoop> deletedSurface = GetUpwardSurface(surfaces);
        double result = GetAreaOfSurface(deletedSurface);

        return result;
    }

    private IList<SurfaceLoop> GetFinalSurfaces(IList<ITriangle> x)
    {
        return x.Select(GetFinalSurface).ToList();
    }

    private SurfaceLoop GetFinalSurface(ITriangle x)
    {
        List<EnvPoint> x1 = x.Points.Select(point => point).ToList();
        IList<IRevitLine> lines = GetLines(x1);
        return new SurfaceLoop(document, lines);
    }

    private IList<IRevitLine> GetLines(IList<EnvPoint> x)
    {
        List<IRevitLine> result = new List<IRevitLine>();
        for (int i = 0; i < x.Count; i++)
        {
            // The last point wraps to the first, so points 0,1,2 give edges 0-1, 1-2 and 2-0.
            int y = i == (x.Count - 1) ? 0 : i + 1;
            EnvLine envLine = new EnvLine(x[i], x[y]);
            result.Add(envLine);
        }

        return result;
    }

    private double GetAreaOfSurface(IList<ITriangle> x)
    {
        return x.Sum(y => y.Area);
    }

    private double GetAreaOfSurface(IList<SurfaceLoop> x)
    {
        return x.SelectMany(GetTriangles).ToList().Sum(y => y.Area);
    }

    private IList<ITriangle> GetCorrectTriangle(IList<ITriangle> x, EnvTransform y)
    {
        return x.Where(z => !IsVerticalTriangle(z, y)).ToList();
    }

    private bool IsVerticalTriangle(ITriangle x, EnvTransform y)
    {
        // A triangle is vertical when its normal is perpendicular to the frame's Z within 1e-5.
        return Math.Abs(x.Transform.BasisZ.Normalize().DotProduct(y.BasisZ.Normalize())) < 1e-05;
    }

    private RTree.RTree<ITriangle> GetCheckTree(IList<ITriangle> x)
    {
        // 0.001 is the tolerance handed to the index builder.
        return spatialIndexBuilder.BuildIndex(x, 0.001);
    }

    private IList<ITriangle> TransformIfIsNotIdentity(IList<ITriangle> x, EnvTransform y)
    {
        return y.IsIdentity()
            ? x
            : transformer.Transform(x, y);
    }

    private bool IsZeroLength(EnvPoint x)
    {
        return x.IsZeroLength();
    }

    private EnvTransform GetTransform(IList<ITriangle> x, EnvPoint y)
    {
        EnvTransform envTransform = GetTransform(y);

        if (envTransform == null)
        {
            return null;
        }

        EnvTransform transform = envTransform.Inverse;
        // Every point is mapped into the unshifted frame to find the lowest Z along the direction.
        double minZ = x.SelectMany(z => z.Points).Select(m => transform.OfPoint(m)).Min(k => k.Z);

        EnvPoint origin = new EnvPoint(0, 0, minZ - 1);

        EnvPoint vector = envTransform.OfPoint(origin);

        // Moving the origin to the frame point (0, 0, minZ - 1) shifts all frame Z values by 1 -
        // minZ, so the lowest point ends up at Z = 1.
        envTransform.Origin = vector;

        return envTransform.Inverse;
    }

    private EnvTransform GetTransform(EnvPoint x)
    {
        List<double> coordinates = Enumerable.Range(0, 3).Select(z => x[z]).ToList();
        // The first non-zero coordinate is solved for, which keeps the division below safe.
        int y = coordinates.FindIndex(m => !m.Equals(0));

        if (y == -1)
        {
            return null;
        }

        List<int> f = Enumerable.Range(0, 3).Where(m => m != y).ToList();

        // num makes basisX perpendicular to x. For x = (0,0,1): y = 2, num = 0, basisX = (1,1,0)
        // and basisY = x × basisX = (-1,1,0). Neither basis is normalised.
        double num = -f.Sum(m => x[m]) / coordinates[y];

        List<double> ss = Enumerable.Range(0, 3)
            .Select((m, count) => count == y ? num : 1.0).ToList();

        EnvPoint basisX = new EnvPoint(ss[0], ss[1], ss[2]);

        EnvPoint basisY = x.CrossProduct(basisX);

        EnvTransform result = EnvTransform.Identity;
        result.BasisX = basisX;
        result.BasisY = basisY;
        result.BasisZ = x;

        return result;
    }

    private IList<IList<ITriangle>> GetSplitListsOfTriangle(IList<ITriangle> triangles)
    {
        return partitioner.Partition(triangles);
    }

    /// <summary>
    /// The triangles that another triangle of the tree covers from above (along the frame's Z): one of their check
    /// points has another triangle crossing the vertical above it.
    /// </summary>
    private IList<ITriangle> FindInvalidTriangles(IList<ITriangle> triangles, RTree.RTree<ITriangle> tree)
    {
        return triangles.Where(t => t.GetCheckPoints().Any(q => IsCoveredFromAbove(t, q, tree))).ToList();
    }

    private bool IsCoveredFromAbove(ITriangle triangle, EnvPoint point, RTree.RTree<ITriangle> tree)
    {
        const double top = 1e9;
        // The query box is a column ±1e-5 wide around the point in XY, reaching from the point's Z
        // up to 1e9.
        var rectangle = new RTree.Rectangle((float)(point.X - 1e-5), (float)(point.Y - 1e-5), (float)(point.X + 1e-5),
            (float)(point.Y + 1e-5), (float)point.Z, (float)top);
        var upLine = new EnvLine(point, new EnvPoint(point.X, point.Y, top));
        // The triangle itself is skipped by reference. A hit counts only if it is more than 1e-5
        // above the point, so a neighbour merely touching at the same height does not cover it.
        return tree.Intersects(rectangle).Where(other => other != triangle)
            .Select(other => other.Intersect(upLine))
            .Any(hit => hit is not null && hit.Z - point.Z > 1e-5);
    }

    /// <summary>Some triangle of the first set lies under one of the second.</summary>
    private bool Update(IList<ITriangle> triangles, IList<ITriangle> others)
    {
        // The second set is indexed and the first set's triangles are checked against it.
        return FindInvalidTriangles(triangles, GetCheckTree(others)).Any();
    }

    /// <summary>The loops that face up (counter-clockwise seen from above: positive signed area in XY).</summary>
    private IList<SurfaceLoop> GetUpwardSurface(IList<SurfaceLoop> surfaces)
    {
        return surfaces.Where(loop => GetSignedArea(loop.GetLoopPoints()) > 0).ToList();
    }

    private static double GetSignedArea(IList<EnvPoint> points)
    {
        double sum = 0;
        for (int i = 0; i < points.Count; i++)
        {
            EnvPoint a = points[i];
            EnvPoint b = points[(i + 1) % points.Count];
            // This is the shoelace sum. For the square (0,0),(1,0),(1,1),(0,1) it gives 2, so the
            // area is 1; clockwise order gives -1.
            sum += a.X * b.Y - b.X * a.Y;
        }
        return sum / 2;
    }

    private void SetDocument(Document x)
    {
        document = x;
    }

    private IEnumerable<ITriangle> GetTriangles(SurfaceLoop x)
    {
        return x.Triangulate(document);
    }
}
