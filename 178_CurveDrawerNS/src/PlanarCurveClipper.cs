/*
 * Cuts a curve into straight pieces relative to a plane and a set of wall lines. ClipCurve
 * tessellates the curve into segments, splits them where they cross the plane, projects each
 * segment's ends along a given direction onto the plane, splits the results at wall line
 * crossings, and keeps a piece only when its midpoint lies inside the polygon formed by the wall
 * lines' start points. One transform built from the plane maps model points into local
 * coordinates, where the plane is Z = 0 and the polygon test uses X and Y. Pieces shorter than
 * MinSegmentLength are dropped at every stage.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class PlanarCurveClipper
{
    /// <summary>
    /// Segments and pieces shorter than this, in model units, are dropped or never created.
    /// </summary>
    private const double MinSegmentLength = 0.0032808398950131233;
    /// <summary>
    /// Below this absolute dot product between the plane normal and a segment direction, the
    /// segment counts as parallel to the plane.
    /// </summary>
    private const double ParallelTolerance = 1e-05;

    private readonly Transform transform;
    private readonly IList<Line> wallLines;
    private readonly bool xLimitless;
    private readonly XYZ[] wallPoints;
    public PlanarCurveClipper(Plane plane, IList<Line> wallLines, bool xLimitless = false)
    {
        this.wallLines = wallLines;
        this.xLimitless = xLimitless;
        transform = GetTransformWithPlaneZAlignedToZ(plane);
        // The polygon corners are the start points of the wall lines in the order given, in
        // plane-local coordinates.
        wallPoints = (from x in wallLines select x.GetEndPoint(0)).Select(GetPointCoordinatesRelativeToWallPlane)
            .ToArray();
    }

    private Transform GetTransformWithPlaneZAlignedToZ(Plane plane)
    {
        // The basis is the plane's own normalised axes, so the inverse transform gives points with
        // Z as their signed offset from the plane.
        var transform = Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec.Normalize();
        transform.BasisY = plane.YVec.Normalize();
        transform.BasisZ = plane.Normal.Normalize();
        return transform;
    }

    public IList<Curve> ClipCurve(Curve curve, XYZ primaryHostWallLineDirection)
    {
        // The order matters: plane splits happen on the raw segments, projection comes next, and
        // wall splits and the inside test act on the projected lines.
        var intersectionWithWall = GetForbiddenIntersections(curve);
        var intersectionWithLogicalSamples = SplitAtPlane(intersectionWithWall);
        var mergedIntersections = RebuildOriginalCurveWithoutForbiddenIntersections(intersectionWithLogicalSamples
            , primaryHostWallLineDirection);
        var includedOriginalCurve = SplitAtWallLines(mergedIntersections);
        var relevantCurves = (from x in includedOriginalCurve where IsRelevantForCurve(x) select x as Curve).ToList();
        return relevantCurves;
    }

    private IList<Line> SplitAtPlane(IList<Line> lines)
    {
        IList<Line> splitLines = lines.SelectMany(SplitLineAtPlane).ToList();
        return splitLines;
    }

    private IList<Line> SplitLineAtPlane(Line line)
    {
        XYZ planeIntersection = GetIntersectionWithPlane(line);
        bool doesNotCrossPlane = planeIntersection == null;
        if (doesNotCrossPlane) return new List<Line> {line};

        var parts = new List<Line>();
        // Each side is kept only if it is longer than MinSegmentLength, so a crossing near an end
        // leaves one piece and a very short line may leave none.
        bool startPartIsLongEnough = line.GetEndPoint(0).DistanceTo(planeIntersection) > MinSegmentLength;
        if (startPartIsLongEnough) parts.Add(Line.CreateBound(line.GetEndPoint(0), planeIntersection));
        bool endPartIsLongEnough = line.GetEndPoint(1).DistanceTo(planeIntersection) > MinSegmentLength;
        if (endPartIsLongEnough) parts.Add(Line.CreateBound(planeIntersection, line.GetEndPoint(1)));
        return parts;
    }

    private XYZ GetIntersectionWithPlane(Line line)
    {
        var planeOrigin = transform.Origin;
        var direction = transform.BasisZ;
        var segmentStart = line.GetEndPoint(0);
        var segmentDirection = (line.GetEndPoint(1) - segmentStart).Normalize();
        bool isParallel = Math.Abs(direction.DotProduct(segmentDirection)) < ParallelTolerance;
        if (isParallel) return null;

        // This is the ray-plane parameter t = (n·o − n·s) / (n·d). For the plane z = 0 and a
        // segment from (0,0,-1) to (0,0,3), t = 1, which gives (0,0,0); a t outside [0, length]
        // means there is no crossing.
        var distanceAlongSegmentStartExtendedToReachPlane = (direction.DotProduct(planeOrigin) - direction.DotProduct(segmentStart)) / direction.DotProduct(segmentDirection);
        bool isOutsideSegment = distanceAlongSegmentStartExtendedToReachPlane < 0 ||
            distanceAlongSegmentStartExtendedToReachPlane > line.Length;
        if (isOutsideSegment) return null;

        return segmentStart + distanceAlongSegmentStartExtendedToReachPlane * segmentDirection;
    }

    private IList<Line> SplitAtWallLines(IList<Line> lines)
    {
        bool noWallLines = !wallLines.Any();
        IList<Line> splitLines;
        // With no wall lines, the input list is returned without splitting.
        if (noWallLines) splitLines = lines;
        else
        {
            splitLines = lines.SelectMany(SplitLineAtWallLines).ToList();
        }
        return splitLines;
    }

    private IList<Line> SplitLineAtWallLines(Line line)
    {
        var wallIntersections = new List<XYZ>();
        foreach (Line wallLine in wallLines)
        {
            // Only the first intersection with each wall line is used.
            XYZ intersection = CurveIntersector.GetIntersections(line, wallLine).FirstOrDefault();
            if (intersection != null) wallIntersections.Add(intersection);
        }

        // When ListHelper.bjd returns false, the line is returned whole.
        bool noWallIntersections = !ListHelper.bjd(wallIntersections);
        if (noWallIntersections) return new List<Line> {line};

        // The crossings are sorted by distance from the start and framed by the two ends, so
        // consecutive points form pieces in order along the line; pieces shorter than
        // MinSegmentLength are skipped.
        var splitPoints = wallIntersections.OrderBy(x => line.GetEndPoint(0).DistanceTo(x)).ToList();
        splitPoints.Insert(0, line.GetEndPoint(0));
        splitPoints.Add(line.GetEndPoint(1));
        var parts = new List<Line>();
        for (int i = 0; i < splitPoints.Count - 1; i++)
        {
            XYZ start = splitPoints[i];
            XYZ end = splitPoints[i + 1];
            bool partIsTooShort = start.DistanceTo(end) < MinSegmentLength;
            if (partIsTooShort) continue;
            parts.Add(Line.CreateBound(start, end));
        }
        return parts;
    }

    private bool IsRelevantForCurve(Line relevantIntersection)
    {
        // The midpoint stands for the whole piece in the inside test.
        XYZ relevantIntersectionInModel = relevantIntersection.GetEndPoint(0) + relevantIntersection.Direction * relevantIntersection.Length
            * 0.5;
        bool? isInsideWallContour;
        bool noWallPoints = !ListHelper.bje(wallPoints);
        // When ListHelper.bje returns false, every piece is kept.
        if (noWallPoints) isInsideWallContour = true;
        else
        {
            var relevantIntersectionInTransform = transform.Inverse.OfPoint(relevantIntersectionInModel);
            isInsideWallContour = IsPointInPolygon(wallPoints, relevantIntersectionInTransform);
        }
        return isInsideWallContour is true;
    }

    /// <summary>
    /// Ray casting in local X/Y: each edge that straddles point.Y and crosses it left of point.X
    /// flips the result. For the square (0,0),(2,0),(2,2),(0,2) and the point (1,1), only the edge
    /// at x = 0 counts, so the result is true.
    /// </summary>
    private bool IsPointInPolygon(XYZ[] wallPoints, XYZ point)
    {
        bool result = false;
        int j = wallPoints.Length - 1;
        for (int i = 0; i < wallPoints.Length; i++)
        {
            if (wallPoints[i].Y < point.Y && wallPoints[j].Y >= point.Y ||  wallPoints[j].Y < point.Y && wallPoints[i].Y >= point.Y)
            {
                if (wallPoints[i].X + (point.Y - wallPoints[i].Y) / (wallPoints[j].Y - wallPoints[i].Y) * (wallPoints[j].X - wallPoints[i].X) < point.X)
                {
                    result = !result;
                }
            }
            j = i;
        }
        return result;
    }

    private IList<Line> RebuildOriginalCurveWithoutForbiddenIntersections(IList<Line> allSimpleLines, XYZ direction)
    {
        var relevantIntersections = allSimpleLines
            .Select(x => GetMergedIntersectionIfCurveRecreationPossible(x, direction))
            .Where(z => z != null).ToList();
        return relevantIntersections;
    }

    private Line GetMergedIntersectionIfCurveRecreationPossible(Line line, XYZ direction)
    {
        // A line survives only if both ends project onto the plane and end up at least
        // MinSegmentLength apart.
        var intersections = new[] {line.GetEndPoint(0), line.GetEndPoint(1)}.Select(x => GetPositionFromTransform(x, direction)).Where(x => x!= null)
            .ToArray();
        bool hasTwoIntersections = intersections.Length == 2;
        if (!hasTwoIntersections) return null;

        bool intersectionsAreTooClose = intersections[0].DistanceTo(intersections[1]) < MinSegmentLength;
        if (intersectionsAreTooClose) return null;

        return Line.CreateBound(intersections[0], intersections[1]);
    }

    private XYZ GetPositionFromTransform(XYZ origin, XYZ direction)
    {
        direction= direction.Normalize();
        // A very long line along the direction provides two local Z values to interpolate between.
        var foundIntersection = Line.CreateBound(origin, origin + direction * 1000000.0);
        var minInterval = transform.Inverse.OfPoint(foundIntersection.GetEndPoint(0)).Z;
        var maxInterval = transform.Inverse.OfPoint(foundIntersection.GetEndPoint(1)).Z;
        // This is the fraction of the long line at which local Z reaches 0. For z0 = 2 and z1 =
        // −999998 it is 2e-6, which places the point 2 units along the direction. A negative
        // fraction means the plane lies behind the point, and that projection is rejected unless
        // xLimitless is set.
        var pointInInterval = (0 - minInterval) / (maxInterval - minInterval);
        var intersectionIsBehindGivenPointLocation =
            !xLimitless && pointInInterval < 0;
        return intersectionIsBehindGivenPointLocation ? null : foundIntersection.Origin + pointInInterval * foundIntersection.Direction.Normalize() *foundIntersection.Length;
    }

    private IList<Line> GetForbiddenIntersections(Curve curve)
    {
        var result = new List<Line>();
        // Tessellation turns any curve into a polyline; consecutive points closer than
        // MinSegmentLength give no segment.
        XYZ[] curvePoints = curve.Tessellate().ToArray();
        for (int i = 0; i < curvePoints.Length - 1; i++)
        {
            XYZ data = curvePoints[i];
            XYZ data1 = curvePoints[i + 1];
            var mergedIfPossibleCurrCurveLowLevelLine = data.DistanceTo(data1) < MinSegmentLength;
            if (mergedIfPossibleCurrCurveLowLevelLine) continue;
            result.Add(Line.CreateBound(data, data1));
        }
        return result;
    }

    private XYZ GetPointCoordinatesRelativeToWallPlane(XYZ point)
    {
        return transform.Inverse.OfPoint(point);
    }
}
