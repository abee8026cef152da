/*
 * Moves or scales triangle meshes and lines in three steps. It collects their distinct points,
 * maps each point once to its new position in a dictionary, and then rebuilds every triangle or
 * line from those lookups, so a vertex shared by several shapes lands on the same new point. For
 * an identity transform or a scale of 1, the triangle methods return the input list itself;
 * otherwise null triangles are dropped from the result. Revit Line lists are scaled directly,
 * endpoint by endpoint.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SurfaceTransformer : IEnvTransformer
{
    public SurfaceTransformer()
    {

    }

    public IList<ITriangle> Transform(IList<ITriangle> triangles, EnvTransform transform)
    {
        if (transform.IsIdentity())
            return triangles;

        var points = GetAllpoints(triangles);
        var pointsTransform = GetEnvTransformDict(points, transform);

        return GetTransformedTriangles(triangles, pointsTransform);
    }

    public IList<ITriangle> Scale(IList<ITriangle> triangles, double scale)
    {
        // A scale within 0.00001 of 1 counts as no scaling; for example, 1.000005 returns the
        // input unchanged.
        if (System.Math.Abs(scale - 1) < 0.00001)
            return triangles;

        var points = GetAllpoints(triangles);
        var pointsTransform = GetEnvTransformDict(points, scale);

        return GetTransformedTriangles(triangles, pointsTransform);
    }

    private Dictionary<EnvPoint, EnvPoint> GetEnvTransformDict(IList<EnvPoint> points, double scale)
    {
        
        return points.ToDictionary(p => p, p => p * scale);
    }

    public IList<IRevitLine> Transform(IList<IRevitLine> lines, EnvTransform transform)
    {
        // Unlike the triangle overload, there is no identity shortcut, so new EnvLine objects are
        // built even for an identity transform.
        var pointsTransform = GetAllpoints(lines).ToDictionary(p => p, transform.OfPoint);
        return GetTransformedLines(lines, pointsTransform);
    }

    public IList<IRevitLine> Scale(IList<IRevitLine> lines, double scale)
    {
        var points = GetAllpoints(lines);

        var pointsTransform = GetEnvTransformDict(points, scale);

        return GetTransformedLines(lines, pointsTransform);
    }

    public IList<Autodesk.Revit.DB.Line> Scale(IList<Autodesk.Revit.DB.Line> lines, double scale)
    {
        return lines.Select(l => Autodesk.Revit.DB.Line.CreateBound(l.GetEndPoint(0) * scale, l.GetEndPoint(1) * scale)).ToList();
    }

    private IList<IRevitLine> GetTransformedLines(IList<IRevitLine> lines, Dictionary<EnvPoint, EnvPoint> pointsTransform)
    {
        return lines.Select(l => GetTransformed(l, pointsTransform)).ToList();
    }

    private IRevitLine GetTransformed(IRevitLine line, Dictionary<EnvPoint, EnvPoint> dictionary)
    {
        // Endpoints 0 and 1 must be among the tessellated points collected earlier, otherwise the
        // dictionary lookup throws KeyNotFoundException.
        var p1AndPoint2 = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        var pA = dictionary[p1AndPoint2[0]];
        var pb = dictionary[p1AndPoint2[1]];
        return new EnvLine(pA, pb);
    }

    private IList<EnvPoint> GetAllpoints(IList<IRevitLine> lines)
    {
        // The HashSet removes repeated points so ToDictionary gets each key once; whether two
        // points count as one follows EnvPoint's equality.
        return lines.SelectMany(l => l.Tessellate()).ToHashSet().ToList();
    }

    private IList<EnvPoint> GetAllpoints(IList<ITriangle> triangles)
    {
        // Null triangles are skipped here and again when rebuilding, so they add no points.
        return triangles.Where(t => t != null).SelectMany(t => t.Points).ToHashSet().ToList();
    }

    private Dictionary<EnvPoint, EnvPoint> GetEnvTransformDict(IList<EnvPoint> points, EnvTransform transform)
    {
        return points.ToDictionary(p => p, p => transform.OfPoint(p));
    }

    private IList<ITriangle> GetTransformedTriangles(IList<ITriangle> triangles, IDictionary<EnvPoint, EnvPoint> dictPoints)
    {
        return triangles.Where(t => t != null).Select(t => Transform(t, dictPoints)).ToList();
    }

    private ITriangle Transform(ITriangle triangle, IDictionary<EnvPoint, EnvPoint> dictPoints)
    {
        var n = triangle.Id;
        var points = triangle.Points.Select(p => dictPoints[p]);
        // The new triangle is built only from the mapped points, kept in their original order.
        return new SurfaceTriangle(points.ToList());
    }

}
