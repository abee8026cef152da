/*
 * Works out where this triangle meets another triangle, turns those meeting points into line
 * segments stored on this triangle, and makes shifted, scaled or flattened copies or moves a
 * corner. ComputeIntersectionPoints takes one of two paths: when the plane normals match, it
 * gathers border crossings and contained corners; otherwise it overlaps the two segments where
 * each triangle crosses the other's plane. AddIntersectionLines keeps only points on this
 * triangle, projects and snaps them, then turns them into lines appended to IntersectionLines.
 * GetIntersectionPoints, AddToAlreadyIntersectedDictionary and AddIntersectionLines hold syncLock,
 * while CheckIsAlreadyIntersected reads alreadyIntersected without it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class SurfaceTriangle : ITriangle
{
    /// <summary>
    /// Orders only the first two entries by Z: afterwards x[0].Z &lt;= x[1].Z, and equal heights
    /// are swapped too.
    /// </summary>
    private void SortByHeight(EnvPoint[] x)
    {
        if (x[1].Z > x[0].Z)
            return;

        var xxGlobal = x[1];
        x[1] = x[0];
        x[0] = xxGlobal;
    }

    public List<EnvPoint> GetIntersectionPoints(ITriangle y)
    {
        lock (syncLock)
        {
            // The result is copied into a list while the lock is still held.
            return ComputeIntersectionPoints(y).ToList();
        }
    }

    public void AddToAlreadyIntersectedDictionary(ITriangle y)
    {
        lock (syncLock)
        {
            alreadyIntersected.Add(y.Id);
        }
    }

    public bool CheckIsAlreadyIntersected(ITriangle y)
    {
        return alreadyIntersected.Contains(y.Id);
    }

    public ITriangle Offset(double offsetLength)
    {
        try
        {
            // The copy is raised by offsetLength in Z and keeps Type, ExcavationType and
            // HostElementId; any exception while building it gives null.
            var ss = new SurfaceTriangle(Points.Select(x => new EnvPoint(x.X, x.Y, x.Z + offsetLength)).ToList())
            {
                Type = Type,
                ExcavationType = ExcavationType,
                HostElementId = HostElementId
            };
            return ss;
        }
        catch
        {
            return null;
        }
    }

    public ITriangle Scale(double factor)
    {
        // Each coordinate moves toward Transform.Origin by factor / FootToMm of its distance: with
        // that ratio at 0.1, X = 10 and origin X = 0 give 9. Unlike Offset, the copy gets no Type
        // or host data.
        return new SurfaceTriangle(
            Points.Select(x =>
                new EnvPoint(
                    x.X - factor * (x.X - Transform.Origin.X) / Constants.FootToMm,
                    x.Y - factor * (x.Y - Transform.Origin.Y) / Constants.FootToMm,
                    x.Z - factor * (x.Z - Transform.Origin.Z) / Constants.FootToMm
                )
            ).ToList()
        );
    }

    public bool DoPreliminaryTriangulation
    {
        get => doPreliminaryTriangulation;
        set => doPreliminaryTriangulation = value;
    }

    public double PreliminaryTriangulationStep
    {
        get => preliminaryStep;
        set => preliminaryStep = value;
    }

    public void AddIntersectionLines(IList<EnvPoint> points)
    {
        lock (syncLock)
        {
            // Points outside this triangle are dropped before projecting, snapping and joining
            // them into lines.
            var filteredPoints = points.Where(IsPointInsideTriangleOrOnBorder).ToList();
            var uniquePoints = TransformPoints(filteredPoints);
            var revitLines = ToIntersectionLines(uniquePoints);

            IntersectionLines.AddRange(revitLines);
        }
    }

    public ITriangle Flat()
    {
        try
        {
            // The copy has every Z set to 0 and no Type or host data, and any exception gives
            // null.
            var s = new SurfaceTriangle(Points.Select(x => new EnvPoint(x.X, x.Y, 0)).ToList());
            return s;
        }
        catch
        {
            return null;
        }
    }

    public bool AllPointsMatch(ITriangle triangle)
    {
        // True when every corner of the other triangle lies within this triangle's borders, and
        // also true when it has no corners.
        var result = triangle.Points.All(IsPointWithinBorders);
        return result;
    }


    public IList<EnvPoint> ComputeIntersectionPoints(ITriangle triangle)
    {
        // IsCoplanarWith compares only plane normals, so parallel triangles in offset planes also
        // take this branch.
        if (IsCoplanarWith(triangle))
        {
            return CollectCoplanarIntersectionPoints(triangle);
        }
        else
        {
            return ComputeEdgeIntersections(triangle);
        }
    }

    private bool IsCoplanarWith(ITriangle triangle)
    {
        // Equal and opposite normals both count, so the winding order of either triangle does not
        // matter.
        if (TransformInversed.BasisZ.IsAlmostEqualTo(triangle.TransformInversed?.BasisZ))
            return true;

        if (TransformInversed.BasisZ.IsAlmostEqualTo(triangle.TransformInversed?.BasisZ?.Negate()))
            return true;

        return false;
    }

    private IList<EnvPoint> CollectCoplanarIntersectionPoints(ITriangle triangle)
    {
        // Crossings of this triangle's borders with the other triangle's plane. Borders that give
        // no crossing are dropped.
        IList<EnvPoint> borderPointsIntersections = Borders
            .SelectMany(x => GetIntersectionPoint(x, triangle.TransformInversed))
            .Where(x => x != null)
            .ToList();

        // Despite the name, these are the other triangle's corners that lie in this triangle's
        // plane.
        IList<EnvPoint> thisPointsInInterior = triangle
            .Points
            .Where(IsInsidePlane)
            .ToList();

        // This triangle's corners that lie inside or on the other triangle.
        IList<EnvPoint> otherPoints = Points
            .Where(triangle.IsPointInsideTriangleOrOnBorder)
            .ToList();

        var distinctPoints = borderPointsIntersections
            .Concat(thisPointsInInterior).Concat(otherPoints).Distinct(new PointComparer(GlobalTolerance.Value)).ToList();

        return distinctPoints;
    }

    public IList<EnvPoint> ComputeEdgeIntersections(ITriangle triangle)
    {
        // The segment where the other triangle crosses this triangle's plane. A null or
        // zero-length segment means there is no usable crossing.
        IRevitLine lineThis = GetPlaneIntersectionLine(TransformInversed, triangle, Transform);

        if (lineThis == null)
            return new List<EnvPoint>();

        if (lineThis.Direction.IsZeroLength())
            return new List<EnvPoint>();

        // The same in the other direction. Both segments lie on the line shared by the two planes,
        // so the answer is their overlap.
        IRevitLine lineTriangle = GetPlaneIntersectionLine(triangle.TransformInversed, this, triangle.Transform);

        if (lineTriangle == null)
            return new List<EnvPoint>();

        if (lineTriangle.Direction.IsZeroLength())
            return new List<EnvPoint>();

        return IntersectCollinearLines(lineThis, lineTriangle);
    }

    private IList<EnvPoint> IntersectCollinearLines(IRevitLine lineThis, IRevitLine lineTriangle)
    {
        // Matching segments are returned as their tessellated points.
        if (new GeometryHelpers().AreSameSegment(lineThis, lineTriangle))
            return lineThis.Tessellate();

        var lineBasic = lineThis;
        var anotherLine = EnvLine.CreateUnbound(lineTriangle.GetEndPoint(0), lineTriangle.Direction);

        var one = lineBasic.GetEndPoint(0);
        var two = lineBasic.GetEndPoint(1);

        // Both ends of lineThis must lie within 0.00001 of the line through lineTriangle;
        // otherwise there is no overlap.
        var onePrjA = anotherLine.Project(one);
        if (onePrjA.Point.DistanceTo(one) > 0.00001)
            return new List<EnvPoint>();

        var twoPrjA = anotherLine.Project(two);
        if (twoPrjA.Point.DistanceTo(two) > 0.00001)
            return new List<EnvPoint>();

        var min2 = Math.Min(anotherLine.Project(lineTriangle.GetEndPoint(0)).Param,
            anotherLine.Project(lineTriangle.GetEndPoint(1)).Param);
        var max2 = Math.Max(anotherLine.Project(lineTriangle.GetEndPoint(0)).Param,
            anotherLine.Project(lineTriangle.GetEndPoint(1)).Param);

        var min1 = Math.Min(onePrjA.Param, twoPrjA.Param);
        var max1 = Math.Max(onePrjA.Param, twoPrjA.Param);

        // The lineThis interval lies at or past the far end of lineTriangle, so touching at one
        // end gives no points.
        if (min1 > max2 - 0.00001 && max1 > max2 - 0.00001)
            return new List<EnvPoint>();

        // Mirror case: the lineThis interval lies at or before the near end. For example, [0,2]
        // against [2,5] is rejected here.
        if (min1 < min2 + 0.00001 && max1 < min2 + 0.00001)
            return new List<EnvPoint>();

        // Once disjoint cases are gone, the middle two of the four sorted ends bound the overlap:
        // [0,4] and [2,6] sort to 0,2,4,6, giving points at 2 and 4.
        var tmp = new List<double>() { min2, max2, max1, min1 }
            .OrderBy(_ => _).ToList();

        var pointxx = anotherLine.Evaluate(tmp[1], false);
        var pointyy = anotherLine.Evaluate(tmp[2], false);

        return new List<EnvPoint>() { pointxx, pointyy };
    }

    private IRevitLine GetPlaneIntersectionLine(EnvTransform transformInversed, ITriangle triangle,
        EnvTransform transform)
    {
        EnvPoint[] pts = new EnvPoint[3];
        for (int i = 0; i < 3; i++)
        {
            // Each border of the given triangle is intersected with the plane described by the
            // transforms, and a null entry means that border gives no crossing.
            pts[i] = IntersectLineInTransform(triangle.Borders[i], transformInversed, transform);
        }

        for (int i = 0; i < 3; i++)
        {
            // The first pair of crossings at least MinLineLength apart becomes the line. A corner
            // lying on the plane can show up on two borders, and that pair is skipped by the
            // length check.
            for (int j = i; j < 3; j++)
            {
                var p1 = pts[i];
                if (p1 == null)
                    continue;

                var p2 = pts[j];
                if (p2 == null)
                    continue;

                if (p1.DistanceTo(p2) < GlobalTolerance.MinLineLength)
                    continue;

                return new EnvLine(p1, p2);
            }
        }

        return null;
    }

    private IList<EnvPoint> TransformPoints(List<EnvPoint> filteredPoints)
    {
        // Each point is first projected onto its nearest border and then snapped through
        // FindSnapPoint.
        var projectedPoints = filteredPoints.Select(ProjectOntoNearestBorder).ToList();

        return projectedPoints.Select(FindSnapPoint).ToList();
    }

    private IList<IRevitLine> ToIntersectionLines(IList<EnvPoint> points)
    {
        // A single point on a border cannot pair with another point, so it is joined to the
        // opposite corner instead. A single interior point yields no lines.
        if (points.Count == 1 && IsOnBorder(points[0]))
            return CreateLineFromPoint(points[0]);

        return BuildLinesBetween(points);
    }


    private IList<IRevitLine> CreateLineFromPoint(EnvPoint point)
    {
        // Works only when no corner is higher than the point by more than GlobalTolerance.Value.
        if (Points.Any(x => x.Z > point.Z + GlobalTolerance.Value))
            return new List<IRevitLine>();

        var intersectedBorder = Borders.Select(x => (line: x, distance: x.Distance(point)))
            .Where(x => x.distance < GlobalTolerance.MinLineLength)
            .OrderBy(x => x.distance)
            .Select(_ => _.line).FirstOrDefault();

        if (intersectedBorder == null)
            return new List<IRevitLine>();

        var endPoints = Enumerable.Range(0, 2)
            .Select(_ => intersectedBorder.GetEndPoint(_))
            .ToList();

        // The corner that is not an end of the touched border, which is the opposite vertex.
        var tmp = Points.FirstOrDefault(x => endPoints.All(e => e.DistanceTo(x) > GlobalTolerance.Value));

        if (tmp == null)
            return new List<IRevitLine>();

        return new List<IRevitLine>() { new EnvLine(point, tmp) };
    }

    private IList<IRevitLine> BuildLinesBetween(IList<EnvPoint> points)
    {
        List<IRevitLine> lines = new List<IRevitLine>();

        for (int i = 0; i < points.Count; i++)
        {
            for (int j = i + 1; j < points.Count; j++)
            {
                var p1 = points[i];
                var p2 = points[j];

                // A pair whose ends are both corners is an existing edge and gives no line.
                if (Points.Any(x => x.DistanceTo(p1) < GlobalTolerance.Value)
                    && Points.Any(x => x.DistanceTo(p2) < GlobalTolerance.Value))
                    continue;

                if (p1.DistanceTo(p2) < GlobalTolerance.MinLineLength)
                    continue;

                lines.Add(new EnvLine(p1, p2));
            }
        }

        return lines;
    }

    public void SubstitutePoint(EnvPoint pointPrev, EnvPoint pointNew)
    {
        // Vertical triangles move every corner that shares pointPrev's XY. All other triangles
        // replace only the corners equal to pointPrev.
        if (Type.Equals(TriType.Vertical))
        {
            ReplaceVerticalPoint(pointPrev, pointNew);
        }
        else
        {
            SplitByChord(pointPrev, pointNew);
        }
    }

    /// <summary>The corner at the previous point is moved to the new point (no corner there: unchanged).</summary>
    private void SplitByChord(EnvPoint pointPrev, EnvPoint pointNew)
    {
        if (!Points.Contains(pointPrev))
            return;

        // Corner order is kept, and Initialize rebuilds the triangle from the new list.
        Initialize(Points.Select(point => point.Equals(pointPrev) ? pointNew : point).ToList());
    }

    private void ReplaceVerticalPoint(EnvPoint pointPrev, EnvPoint pointNew)
    {
        // These are corners at any height whose XY lies within GlobalTolerance.Value of
        // pointPrev's XY.
        var pointsToSubstitute = FindPointsAbove(pointPrev);

        if (!pointsToSubstitute.Any())
            return;

        var pointsNew = new List<EnvPoint>();

        foreach (var point in pointsToSubstitute)
        {
            // Each moved corner takes pointNew's XY but keeps its own Z.
            var newp = new EnvPoint(pointNew.X, pointNew.Y, point.Z);
            pointsNew.Add(newp);
        }

        // Replacement corners go to the end of the list. Corners (0,0,0), (0,0,5) and (3,0,0),
        // with pointPrev (0,0,2) and pointNew (1,1,9), become (3,0,0), (1,1,0) and (1,1,5).
        var pointsListAsQueue = Points.Except(pointsToSubstitute).ToList();
        pointsListAsQueue.AddRange(pointsNew);

        Initialize(pointsListAsQueue);
    }

    private IList<EnvPoint> FindPointsAbove(EnvPoint pointPrev)
    {
        var point = ProjectToPlane(pointPrev);

        return Points.Where(x => ProjectToPlane(x).DistanceTo(point) < GlobalTolerance.Value).ToList();
    }

    private EnvPoint ProjectToPlane(EnvPoint pointPrev)
    {
        // Z is dropped so that distances compare only X and Y.
        var point = new EnvPoint(pointPrev.X, pointPrev.Y, 0);
        return point;
    }
}
