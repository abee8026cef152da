/*
 * Represents one triangle of a surface mesh, built from three boundary lines, and supplies the
 * point tests and local splits used to rework the mesh. The constructor derives the vertices,
 * bounds, circumcircle, edge lines, area and an id taken from a shared SequenceCounter. It marks
 * the triangle constructed only when the circumcircle has a center. IsConvexWith tests the
 * quadrilateral formed with a neighbor and keeps a per-neighbor count of degenerate failures,
 * throwing once a neighbor has failed too often. The split methods return new triangles numbered
 * from the same counter and drop any that fail to construct.
 */
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.ExceptionsNS;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Services.Common;
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SurfaceTriangle2 : IEnumerable<EnvPoint>
{
    /// <summary>
    /// Passed to every triangle the split methods create, so child ids continue the same sequence
    /// as this triangle's id.
    /// </summary>
    private readonly SequenceCounter _sequenceCounter;
    /// <summary>
    /// Edge lines rebuilt from the vertices (v0→v1, v1→v2, v2→v0); these are new objects, separate
    /// from the boundary lines in _inertLines.
    /// </summary>
    private IList<IRevitLine> _lines;
    /// <summary>
    /// Maps a neighbor's id to the number of failed convexity checks against it in which some
    /// cross-product z was exactly zero; CheckInfiniteLoop reads it.
    /// </summary>
    private readonly Dictionary<uint, uint> _convexAreaChildTimesDictionary;


    /// <summary>
    /// The three boundary lines as given; shared-edge lookup and the split methods work on these,
    /// not on _lines.
    /// </summary>
    private readonly IList<IRevitLine> _inertLines;
    private readonly Rectangle _boundingRectangle;
    private readonly IList<EnvPoint> _points;
    private readonly Circumcircle _circumcircle;
    private readonly bool _hasTinyEdge;
    private readonly uint _id;
    private readonly bool _isValid;
    private readonly double _triangleArea;
    /// <summary>
    /// Used by GetIsConvex to treat nearly parallel, nearly equal edge directions as a zero turn.
    /// </summary>
    private double _tolerance = 1e-08;
    public SurfaceTriangle2(IList<IRevitLine> x, SequenceCounter sequenceCounter)
    {
        // The points must be computed first, because the bounds, circumcircle and area all read
        // GetVertices.
        _isValid = false;
        _inertLines = x;
        _points = ComputePoints();
        _boundingRectangle = ComputeBoundingRectangle();
        _circumcircle = ComputeCircumcircle();

        // An early return leaves IsConstructed false, with _lines, the area, the id, the counter
        // and the dictionary unset; the split methods drop such triangles.
        if (GetCircumcircle() == null) { return; }
        if (GetCircumcircle().GetCenter() == null) { return; }

        _lines = GetLines();
        _triangleArea = ComputeArea();
        _convexAreaChildTimesDictionary = new Dictionary<uint, uint>();
        _id = sequenceCounter.Next();
        _sequenceCounter = sequenceCounter;
        _isValid = true;
        // Runs after _isValid is set; the threshold is passed to HasEdgeShorterThan.
        _hasTinyEdge = HasEdgeShorterThan(0.0032808398950131233);
    }

    public IList<IRevitLine> GetBoundaryLines() { return _inertLines; }
    public Rectangle GetBounds() { return _boundingRectangle; }
    public IList<EnvPoint> GetVertices() { return _points; }

    /// <summary>The corners, as the mesh's point searches walk them.</summary>
    public IEnumerator<EnvPoint> GetEnumerator() => _points.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    public Circumcircle GetCircumcircle() { return _circumcircle; }
    /// <summary>
    /// Produces a SurfaceTriangle of the other class from the transformed vertices, with no id or
    /// counter attached.
    /// </summary>
    public ITriangle Transform(EnvTransform transform) { return new SurfaceTriangle(new List<EnvPoint>(GetVertices().Select(p => transform.OfPoint(p))));  }
    public bool HasTinyEdge() { return _hasTinyEdge; }
    public uint GetId() { return _id; }
    public bool IsConstructed() { return _isValid; }
    public double GetArea() { return _triangleArea; }
    private double ComputeArea()
    {
        // Shoelace formula; e.g. (0,0),(2,0),(0,2) gives 0.5·|0·(0−2)+2·(2−0)+0·(0−0)| = 2.
        return 0.5 * Math.Abs(GetVertices()[0].X * (GetVertices()[1].Y - GetVertices()[2].Y) + GetVertices()[1].X * (GetVertices()[2].Y - GetVertices()[0].Y) + GetVertices()[2].X * (GetVertices()[0].Y - GetVertices()[1].Y));
    }
    private IList<IRevitLine> GetLines()
    {
        List<IRevitLine> output = new List<IRevitLine>();

        for (int i = 0; i < 3; i++)
        {
            int i1;

            // Wraps the last vertex back to the first to close the triangle.
            if (i == 2) { i1 = 0; }
            else { i1 = i + 1; }

            output.Add(new EnvLine(GetVertices()[i], GetVertices()[i1]));
        }

        return output;
    }
    private Circumcircle ComputeCircumcircle()
    {
        return new Circumcircle(GetVertices()[0], GetVertices()[1], GetVertices()[2]);
    }
    private IList<EnvPoint> ComputePoints()
    {
        // Gathers all six endpoints of the three lines; FindPointsWithin with 1e-10 yields the
        // list whose first three entries serve as the corners.
        List<EnvPoint> output = GetBoundaryLines().SelectMany(l => new EnvPoint[] { l.StartPoint, l.EndPoint }).ToList();
        PointProximityIndex pointProximityIndex = new PointProximityIndex();
        return pointProximityIndex.FindPointsWithin(output, 1e-10, false);
    }
    private Rectangle ComputeBoundingRectangle()
    {
        SpatialIndexBuilder spatialIndexBuilder = new SpatialIndexBuilder();
        // Bounds of the boundary lines, computed with a 0.001 value passed to the builder.
        return spatialIndexBuilder.ComputeBounds(GetBoundaryLines(), 0.001, false);
    }
    public bool ContainsPoint(EnvPoint x)
    {
        // The circumcircle test runs first and short-circuits the edge-sign test.
        return GetWithinArea(x) && GetWithinPolygon(x);
    }
    private bool GetWithinPolygon(EnvPoint p)
    {
        // Rotates each edge direction by 90° and takes the sign of its dot product with the
        // point's coordinates; the result is true only when all three signs agree.
        var result = _lines
            .Select(l => new EnvPoint(-1 * l.Direction.Y, l.Direction.X, 0))
            .Select(l => l.DotProduct(p))
            .Select(Math.Sign)
            .Distinct()
            .Count();

        return result == 1;
    }
    private bool GetWithinArea(EnvPoint p)
    {
        // Strict test: a point exactly on the circumcircle is outside.
        return GetCircumcircle().GetCenter().DistanceTo(p) < GetCircumcircle().GetRadius();
    }
    public bool IsConvexWith(SurfaceTriangle2 convex)
    {
        // The quadrilateral runs this triangle's off-edge vertex, the shared edge's start, the
        // neighbor's off-edge vertex, then the shared edge's end, so the shared edge becomes a
        // diagonal.
        IRevitLine commonLine = FindSharedEdge(convex);
        var commonPoint = FindVertexOnLine(commonLine);
        var oppositePoint = convex.FindVertexOnLine(commonLine);
        var pointList = new List<EnvPoint>() { commonPoint, commonLine.StartPoint, oppositePoint, commonLine.EndPoint };
        return GetIsConvex(pointList, convex);
    }
    private bool GetIsConvex(List<EnvPoint> pointList, SurfaceTriangle2 convex)
    {
        // Throws before any work once this neighbor has more than 10 recorded failures, so the
        // 12th call after 11 counted failures raises InfiniteConvexLoop.
        CheckInfiniteLoop(convex);

        List<int> signArray;
        List<EnvPoint> normalList = new List<EnvPoint>();

        for (int i = 0; i < pointList.Count; i++)
        {
            EnvPoint p1 = pointList[i];
            int i2;
            if (i == pointList.Count - 1) { i2 = 0; }
            else { i2 = i + 1; }

            EnvPoint p2 = pointList[i2];

            // Despite the list's name, these are unit edge directions of the closed quadrilateral.
            normalList.Add((p2 - p1).Normalize());
        }

        signArray = new List<int>();
        List<double> zList = new List<double>();

        for (int i = 0; i < normalList.Count; i++)
        {
            EnvPoint n1 = normalList[i];
            int i2;
            if (i == pointList.Count - 1) { i2 = 0; }
            else { i2 = i + 1; }

            EnvPoint n2 = normalList[i2];

            // The z of n2 × n1 is the signed turn at each corner; for a unit square
            // (0,0),(1,0),(1,1),(0,1) every z is −1, so all signs agree and the result is convex.
            var z = n2.CrossProduct(n1).Z;
            zList.Add(z);

            // Zeroing happens after zList records the raw z, so CheckChangeInSign counts only
            // turns that were exactly zero.
            if (Math.Abs(z) < _tolerance && n2.IsAlmostEqualTo(n1, _tolerance)) { z = 0; }

            signArray.Add(Math.Sign(z));
        }
        // A single zero or reversed turn among the four makes the signs differ, so collinear or
        // reflex corners count as not convex.
        bool output = signArray.Distinct().Count() == 1;

        if (!output) { CheckChangeInSign(zList, convex); }

        return output;
    }
    private void CheckInfiniteLoop(SurfaceTriangle2 convex)
    {
        if (!_convexAreaChildTimesDictionary.ContainsKey(convex.GetId())) { return; }

        if (_convexAreaChildTimesDictionary[convex.GetId()] > 10)
        {
            throw new InfiniteConvexLoop();
        }
    }
    private void CheckChangeInSign(List<double> zList, SurfaceTriangle2 convex)
    {
        // Only failures with an exactly zero turn are counted toward the loop guard.
        if (!zList.Any(z => z == 0)) { return; }

        if (!_convexAreaChildTimesDictionary.ContainsKey(convex.GetId()))
        {
            _convexAreaChildTimesDictionary.Add(convex.GetId(), 0);
        }

        _convexAreaChildTimesDictionary[convex.GetId()]++;
    }
    private bool GetIsSufficientlyLong(IRevitLine line, EnvPoint p)
    {
        double minLength;
        // Short lines get a proportional limit; e.g. a length of 1e-6 gives a minimum of 1e-11.
        if (line.Length > .00001) { minLength = GlobalTolerance.MinLineLength; }
        else { minLength = line.Length / 100000; }
        return line.StartPoint.DistanceTo(p) > minLength && line.EndPoint.DistanceTo(p) > minLength;
    }
    private IRevitLine GetFirstLine(SurfaceTriangle2 convex, IRevitLine commonLine)
    {
        EnvPoint commonPoint = FindVertexOnLine(commonLine);
        if (commonPoint == null) { return null; }

        EnvPoint oppositePoint = convex.FindVertexOnLine(commonLine);
        if (oppositePoint == null) { return null; }

        // Returns null when the two off-edge vertices nearly coincide, since the diagonal would be
        // degenerate.
        if (commonPoint.DistanceTo(oppositePoint) < GlobalTolerance.MinLineLength) { return null; }

        return new EnvLine(commonPoint, oppositePoint);
    }
    public EnvPoint FindVertexOnLine(IRevitLine l)
    {
        // Returns the first vertex farther than 1e-10 from both ends of the line, or null if none
        // matches.
        return GetVertices().FirstOrDefault(p => p.DistanceTo(l.StartPoint) > 1e-10 && p.DistanceTo(l.EndPoint) > 1e-10);
    }
    public IRevitLine FindSharedEdge(SurfaceTriangle2 convex)
    {
        // Matches by the lines' own equality through List.Contains and returns the first of this
        // triangle's lines found in the neighbor's list.
        return GetBoundaryLines().FirstOrDefault(l => convex.GetBoundaryLines().Contains(l));
    }
    public bool IsStrictlyInside(EnvPoint point)
    {
        // Same circumcircle test with a 1e-5 margin; e.g. with radius 1, a distance of 0.99999 is
        // already outside.
        return GetCircumcircle().GetCenter().DistanceTo(point) < (GetCircumcircle().GetRadius() - 1e-5);
    }
    /// <summary>
    /// Flips the shared edge: the diagonal joining both off-edge vertices replaces it, giving up to
    /// two triangles.
    /// </summary>
    public IList<SurfaceTriangle2> SplitByNeighbor(SurfaceTriangle2 x)
    {
        IRevitLine commonLine = FindSharedEdge(x);
        if (commonLine == null) { return new List<SurfaceTriangle2>(); }

        IRevitLine diagonal = GetFirstLine(x, commonLine);
        if (diagonal == null) { return new List<SurfaceTriangle2>(); }

        List<EnvPoint> commonPoints = Enumerable.Range(0, 2)
            .Select(commonLine.GetEndPoint)
            .ToList();

        List<SurfaceTriangle2> output = new List<SurfaceTriangle2>();

        foreach (EnvPoint point in commonPoints)
        {
            // At each end of the shared edge, takes this triangle's and the neighbor's other line
            // touching that end; the shared edge is excluded by reference, not by equality.
            IRevitLine firstContainingLine = GetLinesWithinRadius(point).FirstOrDefault(l => !ReferenceEquals(l, commonLine));
            IList<IRevitLine> linesWithinRadius = x.GetLinesWithinRadius(point);
            IRevitLine secondContainingLine = linesWithinRadius.FirstOrDefault(l => !ReferenceEquals(l, commonLine));
            SurfaceTriangle2 coveringLine = new SurfaceTriangle2(new List<IRevitLine>() { firstContainingLine, secondContainingLine, diagonal }, _sequenceCounter);
            if (coveringLine.IsConstructed()) { output.Add(coveringLine); }
        }

        return output;
    }
    private IList<IRevitLine> GetLinesWithinRadius(EnvPoint point)
    {
        // Boundary lines with either endpoint within 1e-10 of the point.
        return GetBoundaryLines().Where(l => l.StartPoint.DistanceTo(point) < 1e-10 || l.EndPoint.DistanceTo(point) < 1e-10).ToList();
    }
    public IEnumerable<SurfaceTriangle2> SplitWithEdges(IRevitLine line, EnvPoint uncommonPoint, IList<IRevitLine> linesWithinRadius)
    {
        // The triangle is returned unchanged if the point lies too close to any line's ends, if
        // there are not exactly two given lines, or if no new edge can be built.
        if (GetBoundaryLines().Any(l => !GetIsSufficientlyLong(l, uncommonPoint))) { return new List<SurfaceTriangle2>() { this }; }
        if (linesWithinRadius.Count != 2) { return new List<SurfaceTriangle2>() { this }; }

        IRevitLine radiusPoint = GetRadiusPoint(line, uncommonPoint);
        if (radiusPoint == null) { return new List<SurfaceTriangle2>() { this }; }

        // Replaces the given line with the new edge from uncommonPoint to the opposite vertex;
        // each pair of joined lines touching a given line's ends then closes one triangle.
        List<IRevitLine> joinedLines = GetBoundaryLines().Where(l => !ReferenceEquals(l, line)).Append(radiusPoint).ToList();

        List<SurfaceTriangle2> output = new List<SurfaceTriangle2>();

        foreach (IRevitLine l in linesWithinRadius)
        {
            List<EnvPoint> linePoints = Enumerable.Range(0, 2)
                .Select(l.GetEndPoint)
                .ToList();

            List<IRevitLine> joinedLinesWithinRadius = joinedLines
            .Where(j => linePoints.Any(p => p.DistanceTo(j.StartPoint) < 1e-10 || p.DistanceTo(j.EndPoint) < 1e-10))
            .ToList();

            if (joinedLinesWithinRadius.Count == 2)
            {
                SurfaceTriangle2 convex = new SurfaceTriangle2(joinedLinesWithinRadius.Append(l).ToList(), _sequenceCounter);
                if (convex.IsConstructed()) { output.Add(convex); }
            }

        }
        return output;
    }
    private IRevitLine GetRadiusPoint(IRevitLine line, EnvPoint uncommonPoint)
    {
        // Same vertex choice as FindVertexOnLine: the vertex farther than 1e-10 from both ends of
        // the line.
        EnvPoint commonPoint = GetVertices().FirstOrDefault(p => p.DistanceTo(line.StartPoint) > 1e-10 && p.DistanceTo(line.EndPoint) > 1e-10);
        if (commonPoint == null) { return null; }

        if (commonPoint.DistanceTo(uncommonPoint) < GlobalTolerance.MinLineLength) { return null; }

        return new EnvLine(uncommonPoint, commonPoint);
    }
    public bool HasEdgeShorterThan(double minLength)
    {
        // Returns true on a short boundary line, or when any off-edge vertex lies within minLength
        // of its opposite line, as IRevitLine.Distance reports it.
        if (GetBoundaryLines().Any(l => l.Length < minLength)) { return true; }

        foreach (IRevitLine l in GetBoundaryLines())
        {
            EnvPoint point = FindVertexOnLine(l);
            if (l.Distance(point) < minLength) { return true; }
        }

        return false;
    }
    public IRevitLine FindEdgeShorterThan(double radius)
    {
        // Unlike HasEdgeShorterThan, only the vertex-to-opposite-line distance is tested, and the
        // first such line is returned.
        foreach (IRevitLine l in GetBoundaryLines())
        {
            EnvPoint point = FindVertexOnLine(l);
            if (l.Distance(point) < radius) { return l; }
        }

        return null;
    }
    public EnvPoint FindShortEdgeVertex(double radius)
    {
        IRevitLine shortestLine = FindEdgeShorterThan(radius);

        if (shortestLine == null)
        {
            return null;
        }

        // The vertex opposite the line that FindEdgeShorterThan found.
        return FindVertexOnLine(shortestLine);
    }
    public IList<SurfaceTriangle2> SplitAroundPoint(IRevitLine line, EnvPoint point, double radius)
    {
        List<EnvPoint> linePoints = Enumerable.Range(0, 2)
            .Select(line.GetEndPoint)
            .ToList();

        // The triangle is kept whole when the point lies within the radius of either end of the
        // line.
        if (linePoints.Any(p => p.DistanceTo(point) < radius))
        {
            return new List<SurfaceTriangle2>() { this };
        }

        List<IRevitLine> newLines = new List<IRevitLine>();

        foreach (EnvPoint p in linePoints)
        {
            newLines.Add(new EnvLine(p, point));
        }

        EnvPoint commonPoint = FindVertexOnLine(line);
        // Spoke from the vertex opposite the split line to the point; it is shared by both new
        // triangles.
        IRevitLine commonLine = new EnvLine(commonPoint, point);
        List<SurfaceTriangle2> output = new List<SurfaceTriangle2>();
        List<IRevitLine> remainingLines = GetBoundaryLines().Where(l => !ReferenceEquals(l, line)).ToList();

        foreach (IRevitLine l in newLines)
        {
            IRevitLine matchingLine = remainingLines.FirstOrDefault(r => GetLineIsCongruent(r, l));
            if (matchingLine is null) { continue; }

            // Removing the match keeps the second new line from pairing with the same boundary
            // line.
            remainingLines.Remove(matchingLine);
            SurfaceTriangle2 convex = new SurfaceTriangle2(new List<IRevitLine>() { l, matchingLine, commonLine }, _sequenceCounter);
            // Triangles that fail to build are dropped.
            if (convex.IsConstructed()) { output.Add(convex); }
        }

        return output;
    }
    private bool GetLineIsCongruent(IRevitLine r1, IRevitLine r2)
    {
        // Matching compares point objects by reference, so lines that share only equal coordinates
        // do not match.
        return (ReferenceEquals(r1.StartPoint, r2.StartPoint) || ReferenceEquals(r1.StartPoint, r2.EndPoint) || ReferenceEquals(r1.EndPoint, r2.StartPoint) || ReferenceEquals(r1.EndPoint, r2.EndPoint));
    }
}
