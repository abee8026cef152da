/*
 * Triangulates planar boundaries given as lines or points and returns the triangles in world
 * coordinates. The line-based path moves the line start points into a local frame built from three
 * of them and wraps them in a large enclosing triangle. It then adds every line as a constraint
 * and runs constrained triangulation on that triangle. Triangles on the enclosing triangle's
 * corners, or outside the boundary, are dropped, and the rest are mapped back as new triangles
 * with host and type cleared. The document given to an entry point is kept in a field and read
 * when the enclosing triangle is built.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Entry points differ mainly in how they filter the raw triangulation: by extreme vertices, by
/// boundary visibility, or by matching triangulation points.
/// </summary>
internal sealed class RevitTriangulator : ITriangulator
{
    readonly ISpatialPointQuery pointQuery;
    /// <summary>
    /// Set by the line-based entry points and copied onto each enclosing triangle; the point-based
    /// overload reads whatever value it already holds.
    /// </summary>
    Document document;

    public RevitTriangulator(ISpatialPointQuery pointQuery)
    {
        this.pointQuery = pointQuery;
    }

    public IList<ITriangle> Triangulate(Document doc, IList<IRevitLine> lines, TriangulationMode mode)
    {
        IList<ITriangle> outputTriangles = this.GetTriangles(doc, lines, mode, out EnvTransform transform, out IList<IRevitLine> transformedLines);
        if (!outputTriangles.Any()) return new List<ITriangle>();
        // GetTransform returns a world-to-local transform, so this overload applies its inverse to
        // return world coordinates.
        return GetTriangles(outputTriangles, transform);
    }
    private IList<ITriangle> GetTriangles(Document doc, IList<IRevitLine> lines, TriangulationMode mode, out EnvTransform transform, out IList<IRevitLine> transformedLines)
    {
        document = doc;
        // transformationDeterminingTriangle is not used on this path; only the triangle list, the
        // frame and the transformed lines leave this method.
        IList<ITriangle> outputTriangles = this.GetTriangles(lines, out transformedLines, out transform, out var transformationDeterminingTriangle, mode);
        if (!outputTriangles.Any()) return new List<ITriangle>();
        return GetTriangles(outputTriangles);
    }
    public IList<ITriangle> TriangulateLines(Document doc, IList<IRevitLine> lines, TriangulationMode mode)
    {
        IList<ITriangle> outputTriangles = this.GetTriangles(doc, lines, mode, out EnvTransform transform, out IList<IRevitLine> transformedLines);
        if (!outputTriangles.Any()) return new List<ITriangle>();
        // The triangles and transformedLines are both still in the local frame, so the visibility
        // test has to run before mapping back.
        var inBoundaryTriangles = outputTriangles.Where(x => this.IsInBoundaries(x, transformedLines)).ToList();
        return GetTriangles(inBoundaryTriangles, transform);
    }


    /// <summary>
    /// Returns an empty list with a null transform when no frame can be built, and an empty list
    /// with a frame when the enclosing triangle cannot be built; callers check only for an empty
    /// list.
    /// </summary>
    private IList<ITriangle> GetTriangles(IList<IRevitLine> inputs, out IList<IRevitLine> transformedLines, out EnvTransform transform, out ITriangle nullableTriangleForTransformation, TriangulationMode mode, bool doPreliminaryTriangulation = false, bool doLogging = false)
    {
        nullableTriangleForTransformation = null;
        transformedLines = new List<IRevitLine>();

        IList<EnvPoint> points = this.GetPoints(inputs);
        // Only line start points feed the frame and the enclosing triangle; in a closed chain of
        // lines every end point is also some line's start.
        transform = GetTransform(points);
        if (transform == null) return new List<ITriangle>();
        // These points only size the enclosing triangle; the triangulation vertices come from the
        // constraint lines added later.
        IList<EnvPoint> transformedPoints = GetPointsInTransformedCoordinateSystem(points, transform);

        nullableTriangleForTransformation = GetTransformingTriangl(transformedPoints);
        if (nullableTriangleForTransformation == null) return new List<ITriangle>();
        nullableTriangleForTransformation.DoPreliminaryTriangulation = doPreliminaryTriangulation;
        nullableTriangleForTransformation.DoLogging = doLogging;

        transformedLines = GetTransformedLines(inputs, transform);

        return GetOutputTriangles(nullableTriangleForTransformation, transformedLines, mode);
    }
    public IList<ITriangle> Triangulate(Document doc, IList<EnvPoint> inputs, TriangulationMode mode)
    {
        // No local frame is applied here: the enclosing triangle uses the inputs' X and Y directly
        // and sits at the first input's Z.
        ITriangle transformingTriangle = GetTransformingTriangl(inputs);
        if (transformingTriangle == null) return new List<ITriangle>();
        this.SetTriangulationPoints(transformingTriangle, inputs);
        IList<ITriangle> outputTriangles = transformingTriangle.RunTriangulation(mode);
        return GetTriangles(outputTriangles);
    }
    public IList<ITriangle> Triangulate(Document doc, IList<IRevitLine> lines, TriangulationMode mode, bool doPreliminaryTriangulation, bool doLogging)
    {
        document = doc;

        IList<ITriangle> outputTriangles = this.GetTriangles(lines, out IList<IRevitLine> transformedLines, out EnvTransform transform, out ITriangle transformationDeterminingTriangle, mode, doPreliminaryTriangulation, doLogging);
        if (!outputTriangles.Any()) return new List<ITriangle>();

        // GroupOfTriangles keeps every raw triangle, including any on the enclosing triangle's
        // corners, and only maps them back.
        if (mode.Equals(TriangulationMode.GroupOfTriangles))
        {
            return GetTriangles(outputTriangles, transform);
        }
        // Other modes keep only triangles whose every vertex matches one of the enclosing
        // triangle's triangulation points.
        var inBoundaryTriangles = GetIntriangles(outputTriangles, transformationDeterminingTriangle);
        return GetTriangles(inBoundaryTriangles, transform);
    }

    public IList<ITriangle> Triangulate(Document doc, SurfaceLoop face)
    {
        if (face.IsSingleTriangle())
        {
            // A single-triangle loop skips triangulation: the start points of its lines become the
            // vertices, with no frame or document.
            return GetTriangles(face);
        }
        else
        {
            return TriangulateLines(doc, face.GetLines(), TriangulationMode.Accurate);
        }
    }

    private IList<ITriangle> GetTriangles(SurfaceLoop face)
    {
        List<EnvPoint> points = face.GetLines().Select(x => x.StartPoint).ToList();
        return new List<ITriangle>() { new SurfaceTriangle(points) };
    }

    private IList<ITriangle> GetTriangles(IList<ITriangle> outputTriangles)
    {
        // Callers check for an empty list first, since First and Last would throw on it. When the
        // enclosing triangle's corners are among the vertices, they lie beyond every input, so its
        // apex has the highest Y and its base corners the lowest Y and the extreme X values; any
        // triangle using one of them is dropped.
        var allPoints = outputTriangles.SelectMany(x => x.Points).ToHashSet();
        var points = allPoints.OrderBy(x => x.Y).ToList();
        var y0points = allPoints.OrderBy(x => x.X).ToList();
        var diagonalPoints = new List<EnvPoint>() { points.First(), points.Last(), y0points.First(), y0points.Last() };
        return outputTriangles.Where(x => !x.Points.Any(y => diagonalPoints.Contains(y))).ToList();
    }

    void SetTriangulationPoints(ITriangle triangle, IList<EnvPoint> inputs)
    {
        // A new list is passed, so the triangle does not hold the caller's list.
        triangle.SetTriangulationPoints(inputs.Select(x => x).ToList());
    }
    IList<ITriangle> GetTriangles(IList<ITriangle> triangles, EnvTransform transform)
    {
        EnvTransform forwardTransform = transform.Inverse;
        // Each distinct vertex is transformed once; the HashSet is needed because shared vertices
        // appear in several triangles and ToDictionary throws on duplicate keys.
        var identators = GetIdentators(triangles, forwardTransform);

        var output = triangles.Select(x => GetOffsetApplied(x, identators)).Select(GetZeroInvalidatedTriangle).ToList();
        return output;
    }
    private ITriangle GetOffsetApplied(ITriangle triangle, Dictionary<EnvPoint, EnvPoint> dict)
    {
        var wc = triangle.Points.Select(x => dict[x]).ToList();
        return new SurfaceTriangle(wc);
    }
    private Dictionary<EnvPoint, EnvPoint> GetIdentators(IList<ITriangle> triangles, EnvTransform forwardTransform)
    {
        return triangles.SelectMany(x =>x.Points)
            .ToHashSet()
            .ToDictionary(x => x, x => forwardTransform.OfPoint(x));
    }
    ITriangle GetZeroInvalidatedTriangle(ITriangle triangle)
    {
        // Output triangles carry no host element and no type.
        triangle.HostElementId = ElementId.InvalidElementId;
        triangle.Type = TriType.Undefined;
        return triangle;
    }
    bool IsInBoundaries(ITriangle triangle, IList<IRevitLine>lines)
    {
        return new GeometryHelpers().IsPointVisible(triangle.Center, lines, 10);
    }

    IList<ITriangle> GetIntriangles(IList<ITriangle> triangles, ITriangle transformingTriangle)
    {
        // Triangulation points are rounded to 1e-10; the result of FindPointsWithin is discarded,
        // so only its effect on pointQuery matters for the later vertex checks.
        var precision = 0.0000000001;
        var points = transformingTriangle.GetTriangulationPoints().Select(x => x.OfPointWithRoundedCoordinates(precision, true)).ToList();
        pointQuery.FindPointsWithin(points, precision, true);
        // Null entries are skipped before the vertex check.
        var intriangles = triangles.Where(x => x != null).Where(AreAllPointsIndexed).ToList();
        return intriangles;
    }

    bool AreAllPointsIndexed(ITriangle triangle)
    {
        return triangle.Points.All(IdenticalToMinZCoord);
    }

    IList<ITriangle> GetOutputTriangles(ITriangle transformingTriangle, IList<IRevitLine> lines, TriangulationMode mode)
    {
        foreach (IRevitLine revitLine in lines)
        {
            // Each line's end points 0 and 1 are added as one constraint segment on the enclosing
            // triangle.
            transformingTriangle.AddIntersectionLines(Enumerable.Range(0, 2).Select(revitLine.GetEndPoint).ToList());
        }
        IList<ITriangle> outputTriangles = transformingTriangle.RunConstrainedTriangulation(mode);
        return outputTriangles;
    }
    IList<IRevitLine> GetTransformedLines(IList<IRevitLine> inputs, EnvTransform transform)
    {
        // New EnvLine objects in the local frame are built; the input lines are not modified here.
        return inputs.Select(x => (IRevitLine)new EnvLine(transform.OfPoint(x.StartPoint), transform.OfPoint(x.EndPoint))).ToList();
    }

    IList<EnvPoint> GetPoints(IList<IRevitLine> inputs)
    {
        return inputs.Select(x => x.StartPoint).ToList();
    }

    EnvTransform GetTransform(IList<EnvPoint> inputs)
    {
        try
        {
            IList<EnvPoint> p = new GeometryHelpers().GetTriangleVertices(inputs);
            // An empty vertex list gives null, and any exception while building the frame is
            // caught below and also gives null.
            if (!p.Any()) return null;
            var transform = EnvTransform.Identity;
            // Worked example: p0 (1,1,5), p1 (3,1,5), p2 (1,4,5) give ax (1,0,0), nve (0,1,0), az
            // (0,0,1), ay (0,1,0); the frame is the world axes moved to (1,1,5), and the returned
            // inverse maps p1 to (2,0,0).
            EnvPoint ax = (p[1] - p[0]).Normalize();
            EnvPoint nve = (p[2] - p[0]).Normalize();
            EnvPoint az = (ax.CrossProduct(nve)).Normalize();
            // Taking az cross ax yields a right-handed orthonormal basis even when p2 - p0 is not
            // perpendicular to ax.
            EnvPoint ay = (az.CrossProduct(ax)).Normalize();

            transform.Origin = p[0];
            transform.BasisX = ax;
            transform.BasisY = ay;
            transform.BasisZ = az;

            return transform.Inverse;
        }
        catch
        {
            return null;
        }
    }
    IList<EnvPoint> GetPointsInTransformedCoordinateSystem(IList<EnvPoint> inputs, EnvTransform transform)
    {
        return inputs.Select(x => transform.OfPoint(x)).ToList();
    }

    ITriangle GetTransformingTriangl(IList<EnvPoint> inputTwoDPoints)
    {
        double originalMinZCoord = inputTwoDPoints[0].Z;
        var minX = inputTwoDPoints.Min(x => x.X);
        var maxX = inputTwoDPoints.Max(x => x.X);
        var width = maxX - minX;
        var minY = inputTwoDPoints.Min(x => x.Y);
        var maxY = inputTwoDPoints.Max(x => x.Y);
        var height = maxY - minY;
        var centerX = minX + width * 0.5;
        var centerY = minY + height * 0.5;

        // Worked example: a 2 by 2 box centred on the origin gives apex (0,3) and base corners
        // (-6,-3) and (6,-3), because the side from (0,3) through (3,0) meets y = -3 at x = 6; all
        // inputs stay well inside.
        var startPoint = new EnvPoint(centerX, centerY, originalMinZCoord); // Just in a center of a 4-side polygon
        var upPoint = startPoint + EnvPoint.BasisY * 1.5 * height;
        var downPoint = startPoint - EnvPoint.BasisY * 1.5 * height;

        // The base line runs along X through downPoint; the right side from upPoint through
        // rightPoint meets it at centerX + 3 * width.
        var upDownLine = EnvLine.CreateUnbound(downPoint, EnvPoint.BasisX);
        var rightPoint = startPoint + EnvPoint.BasisX * 1.5 * width; // +0.5 not enough
        var rightLine = EnvLine.CreateUnbound(upPoint, rightPoint - upPoint);
        var intersection01 = upDownLine.Intersect(rightLine);

        // A missing intersection returns null, and the callers then return an empty list.
        if (intersection01 is null) return null;

        var upDownLeftLine = EnvLine.CreateUnbound(downPoint, EnvPoint.BasisX.Negate());
        var leftPoint = startPoint - EnvPoint.BasisX * 1.5 * width;
        var leftLine = EnvLine.CreateUnbound(upPoint, leftPoint - upPoint);
        var intersection02 = leftLine.Intersect(upDownLeftLine);

        if (intersection02 is null) return null;

        SurfaceTriangle outputTriangle = new SurfaceTriangle(new List<EnvPoint>()
        {
            upPoint,
            intersection02,
            intersection01
        })
        {
            Document = document
        };

        // Also null when SurfaceTriangle.IsValid rejects the triangle.
        if (!outputTriangle.IsValid())
        {
            return null;
        }

        return outputTriangle;
    }
    bool IdenticalToMinZCoord(EnvPoint point)
    {
        // The search radius is 0.001, but a vertex passes only if the found point is closer than
        // 0.00001, so the tighter tolerance decides.
        var output = pointQuery.FindNearestPoint(point, 0.001);
        if (output is null) return false;
        return output.DistanceTo(point) < 0.00001;
    }
}
