/*
 * Keeps a 2.5D surface in which a CGAL constrained Delaunay triangulation holds the plan positions
 * and a dictionary keyed by those same 2D points holds each vertex's elevation, so vertex edits
 * must update both. Three R-trees give tolerance-padded lookups of vertices, recorded constraint
 * segments and 3D triangles. New points snap to a vertex within Tolerance, or split a constraint
 * they lie on, before any new vertex is made. Split lines are inserted as chains of constraints,
 * broken at crossings and at vertices lying on them. UpdateGeometryData refreshes the borders,
 * edges, triangle tree and split-line ids that the border, ray and split-line queries read, so it
 * must run after edits for those queries to see them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CGALDotNet.Triangulations;
using CGALDotNet;
using Autodesk.Revit.DB;
using Line = Autodesk.Revit.DB.Line;
using MeshProcessing.IoCContainerNS;
using RTree;
using Rectangle = RTree.Rectangle;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;
using EEK = CGALDotNet.EEK;
using Point2d = CGALDotNetGeometry.Numerics.Point2d;
using Point3d = CGALDotNetGeometry.Numerics.Point3d;
using Triangle2d = CGALDotNetGeometry.Shapes.Triangle2d;
using Triangle3d = CGALDotNetGeometry.Shapes.Triangle3d;
using Vector2d = CGALDotNetGeometry.Numerics.Vector2d;
using Vector3d = CGALDotNetGeometry.Numerics.Vector3d;
using Random = System.Random;

// ReSharper disable InconsistentNaming

namespace MeshProcessing.CGAL
{
  public class ConstrainedDelaunayTriangulation
  {
    /// <summary>
    /// Snapping distance used throughout: points closer than this in plan are merged, constraints
    /// are not split within this distance of their ends, lines shorter than this are dropped, and
    /// every R-tree box is padded by it.
    /// </summary>
    private const double Tolerance = 0.0032808398950131233;

    /// <summary>
    /// Planar only; its vertex positions must match the keys of _point2dToElevation exactly, or the
    /// z lookups made when building lines, meshes and triangles throw.
    /// </summary>
    public ConstrainedDelaunayTriangulation2<EEK> CDT;
    /// <summary>
    /// Key equality is exact, so a lookup succeeds only with the very coordinates stored, not with
    /// ones merely within Tolerance.
    /// </summary>
    private Dictionary<Point2d, double> _point2dToElevation;
    /// <summary>
    /// Resolved from the container; builds the padded bounding boxes used for every R-tree add,
    /// delete and query.
    /// </summary>
    private SpatialBoundsFactory _geomExt;
    
    /// <summary>
    /// Spatial index of the current vertex positions; each entry must be deleted with the same
    /// padded box it was added with.
    /// </summary>
    private RTree<Point2d> _pointsRTree = new RTree<Point2d>();
    /// <summary>
    /// Constraint segments this class recorded, kept in step with _segments.
    /// </summary>
    private RTree<Segment2d> _segmentsRTree = new RTree<Segment2d>();
    /// <summary>
    /// Holds the 3D triangles of the last UpdateGeometryData; IntersectWithRay searches it.
    /// </summary>
    private RTree<Triangle3d> _trianglesRTree = new RTree<Triangle3d>();

    /// <summary>
    /// Endpoints of border edges from the last UpdateGeometryData; read by IsBorderPoint,
    /// GetInteriorPointsCount and Simplify.
    /// </summary>
    private HashSet<Point2d> _borderPoints = new();
    /// <summary>
    /// Edges used by only one triangle, from the last UpdateGeometryData.
    /// </summary>
    private IList<TopologyEdge> _borders = new List<TopologyEdge>();
    /// <summary>
    /// Three entries per triangle from the last UpdateGeometryData, so an edge shared by two
    /// triangles is listed twice.
    /// </summary>
    private IList<TopologyEdge> _edges = new List<TopologyEdge>();
    /// <summary>
    /// The set currently stored in _trianglesRTree, kept so the next update can diff against it.
    /// </summary>
    private HashSet<Triangle3d> _triangles = new();
    /// <summary>
    /// Constrained edges with an id each; an edge keeps its id for as long as it stays a
    /// constraint.
    /// </summary>
    private Dictionary<TopologyEdge, uint> _splitLines = new();
    private IdGenerator _idGenerator = new IdGenerator();
    /// <summary>
    /// Same content as _segmentsRTree, used for quick membership checks before adding a segment to
    /// the tree.
    /// </summary>
    private HashSet<Segment2d> _segments = new();

    /// <summary>
    /// Needs distinct XY among the input points, since ToDictionary throws on a repeated plan
    /// position.
    /// </summary>
    public ConstrainedDelaunayTriangulation(IList<Point3d> points)
    {
      _idGenerator.Reset();
      _geomExt = IoCContainer.MainResolve<SpatialBoundsFactory>();
      _point2dToElevation = points.ToDictionary(p => p.ToPoint2d(), p => p.z);
      // Built from the dictionary keys, so the triangulation and the elevation map start with
      // exactly the same positions.
      CDT = new ConstrainedDelaunayTriangulation2<EEK>(_point2dToElevation.Select(p => p.Key).ToArray());
      AddPointsToRTree2D(points.Select(v => v.ToPoint2d()).ToList());
    }

    /// <summary>
    /// Used only by Copy; sets the triangulation and the bounds factory, and the object initializer
    /// in Copy fills the remaining fields.
    /// </summary>
    private ConstrainedDelaunayTriangulation(ConstrainedDelaunayTriangulation2<EEK> cdt)
    {
      CDT = cdt;
      _geomExt = IoCContainer.MainResolve<SpatialBoundsFactory>();
    }
    private void AddPointsToRTree2D(IList<Point2d> points)
    {
      foreach (var p in points)
      {
        // Each vertex is stored under a box padded by Tolerance, so a query box around a nearby
        // position overlaps it.
        var boundingBox = _geomExt.GetBoundingBox(p, Tolerance);
        _pointsRTree.Add(boundingBox, p);
      }
    }
    
    /// <summary>
    /// Returns the vertex the point snapped to or became; see AddPoints.
    /// </summary>
    public Point3d AddPoint(Point3d point)
      => AddPoints(new List<Point3d> { point }).FirstOrDefault();

    /// <summary>
    /// Returns, in input order, what each input became: an existing vertex within Tolerance (its
    /// stored z wins over the input z), a free new vertex, an end of a constraint it lies near, or
    /// a new vertex projected onto that constraint, which is split there.
    /// </summary>
    public IList<Point3d> AddPoints(IList<Point3d> points)
    {
      var newPoints = new Point3d[points.Count];
      for (int i = 0; i < points.Count; i++)
      {
        var p = points[i];
        var pos2d = p.ToPoint2d();
        
        // Snapping comes first, so a point near an existing vertex never creates a new one even if
        // it also lies on a constraint.
        var closePointOfNewPointIn2d = FindClosePoint(pos2d, Tolerance);
        if (closePointOfNewPointIn2d != null)
        {
          newPoints[i] = new Point3d(closePointOfNewPointIn2d.Value.x, closePointOfNewPointIn2d.Value.y,
            _point2dToElevation[closePointOfNewPointIn2d.Value]);
          continue;
        }
        var newPointLying2 = FindSegmentContaining(pos2d);
        if (newPointLying2 == null)
        {
          // Not near any vertex or constraint: inserted unchanged into the triangulation, the
          // elevation map and the point tree.
          CDT.Insert(pos2d);
          _point2dToElevation.Add(pos2d, p.z);
          var boundingBox = _geomExt.GetBoundingBox(pos2d, Tolerance);
          _pointsRTree.Add(boundingBox, pos2d);
          newPoints[i] = p;
          continue;
        }
        
        // The out value is a parameter along the segment, 0 at A and 1 at B. With A(0,0), B(10,0)
        // and p(4,0.001), it is 0.4 and the projection is (4,0).
        newPointLying2.Value.Closest(pos2d, out var minDistance);
        var newPointAsVector = newPointLying2.Value.A + (newPointLying2.Value.B - newPointLying2.Value.A) * minDistance;
        //do not split the original segment if near the A or B
        if (newPointAsVector.DistanceTo(newPointLying2.Value.A) < Tolerance)
        {
          // Near an end, the existing vertex and its stored elevation are returned instead of
          // splitting.
          newPoints[i] = new Point3d(newPointLying2.Value.A.x, newPointLying2.Value.A.y, _point2dToElevation[newPointLying2.Value.A]);
          continue;
        }
        if (newPointAsVector.DistanceTo(newPointLying2.Value.B) < Tolerance)
        {
          newPoints[i] = new Point3d(newPointLying2.Value.B.x, newPointLying2.Value.B.y, _point2dToElevation[newPointLying2.Value.B]);
          continue;
        }
        
        // The split vertex takes the input's z rather than interpolating along the constraint, so
        // in the example above it becomes (4,0,p.z).
        var newPoint = new Point3d(newPointAsVector.x, newPointAsVector.y, p.z);
        InsertPointOnConstraint(newPointLying2.Value, newPoint);
        newPoints[i] = newPoint;
      }
      return newPoints;
    }

    /// <summary>
    /// Returns the break line whose closest-point parameter is smallest among those inside [0, 1]
    /// and within Tolerance of the point; it picks by parameter, not by distance.
    /// </summary>
    private Segment2d? FindSegmentContaining(Point2d p)
    {
      // The box is padded by Tolerance, so only segments passing within roughly that distance are
      // candidates.
      var boundingBox = _geomExt.GetBoundingBox(p, Tolerance);
      var segments = _segmentsRTree.Intersects(boundingBox)
        .Select(s =>
        {
          s.Closest(p, out var minDist);
          // minDist is the parameter, not a distance; the real distance is measured from the
          // projected point.
          var projected = s.A + (s.B - s.A) * minDist;
          return (s, minDist, dist: projected.DistanceTo(p));
        })
        .Where(x => x.minDist >= 0 && x.minDist <= 1 && x.dist < Tolerance)
        .ToList();
      // No constraint within Tolerance whose projection falls inside it gives null.
      if (!segments.HasAny())
        return null;
      return segments.Aggregate((x, y) => x.minDist < y.minDist ? x : y).Item1;
    }

    public void RemovePoint(Point3d point)
      => RemovePoints(new List<Point3d> { point });

    /// <summary>
    /// Each point must be a current vertex at its exact XY, or the handle lookup throws
    /// KeyNotFoundException. All handles come from one vertex snapshot taken before any removal,
    /// and removals run from the highest handle down.
    /// </summary>
    public void RemovePoints(IList<Point3d> points)
    {
      var allVertices = new TriVertex2[CDT.VertexCount];
      CDT.GetVertices(allVertices, CDT.VertexCount);
      var verticesToKeep =
        allVertices.ToDictionary(p => (Point2d)p, p => p.Handle);
      foreach (var (point, handle) in points.Select(p => (p, verticesToKeep[p.ToPoint2d()])).OrderByDescending(p => p.Item2).ToList())
      {
        CDT.RemoveVertex(handle);
        var pos2d = point.ToPoint2d();
        // Elevation, point-tree entry and recorded segments are cleared here too, keeping all
        // stores in step with the triangulation.
        _point2dToElevation.Remove(pos2d);
        var boundingBox = _geomExt.GetBoundingBox(pos2d, Tolerance);
        _pointsRTree.Delete(boundingBox,pos2d);
        // Only segments with an endpoint exactly at this position are dropped; segments merely
        // passing near it stay.
        RemoveCreasesAtPoint(boundingBox, pos2d);
      }
    }

    private void RemoveCreasesAtPoint(Rectangle boundingBox, Point2d pos2d)
    {
      // The padded box narrows the search to segments near the point before the exact endpoint
      // test.
      var segments = _segmentsRTree.Intersects(boundingBox).Where(x => IsSegmentContaining(x, pos2d)).ToList();
      foreach (var s in segments)
      {
        var boundingBoxSegment = _geomExt.GetBoundingBox(s, Tolerance);
        _segments.Remove(s);
        _segmentsRTree.Delete(boundingBoxSegment, s);
      }
    }

    private bool IsSegmentContaining(Segment2d segments, Point2d vertex)
    {
      // Exact coordinate comparison, no tolerance.
      return segments.A == vertex || segments.B == vertex;
    }

    /// <summary>
    /// Only the elevation map changes, because the triangulation and trees are planar. elevations
    /// is read by the same index as points, so it must be at least as long.
    /// </summary>
    public void ChangePointsElevation(IList<Point3d> points, IList<double> elevations)
    {
      for (int i = 0; i < points.Count; i++)
      {
        var pos = points[i].ToPoint2d();
        _point2dToElevation[pos] = elevations[i];
      }
    }

    public void MovePoint(Point3d point, Vector3d vector)
      => MovePoints(new List<Point3d> { point }, vector);

    /// <summary>
    /// Points whose moved position lands on an existing vertex only hand that vertex their moved z
    /// and stay put. The rest get z shifted by vector.z and are moved in plan, with their
    /// constraints rebuilt.
    /// </summary>
    public void MovePoints(List<Point3d> point3ds, Vector3d vector)
    {
      var pointToExceptOnMove = MovePointsAtTheirCurrentElevation(point3ds, vector);
      ChangeElevationAndMovePointsOnSegments(pointToExceptOnMove, vector);
    }

    private void ChangeElevationAndMovePointsOnSegments(IList<Point3d> pointToExceptOnMove, Vector3d vector)
    {
      // New elevation is old z plus vector.z, e.g. z 5 moved by (1,0,2) gives 7. It is written
      // before the plan move, so the move carries the new value over to the new key.
      var elevations = pointToExceptOnMove
        .Select(v => v.z + vector.z)
        .ToList();
      ChangePointsElevation(pointToExceptOnMove, elevations);
      MovePointsOnSegments(pointToExceptOnMove, vector.ToVector2d());
    }

    private IList<Point3d> MovePointsAtTheirCurrentElevation(List<Point3d> point3ds, Vector3d vector)
    {
      var pointsMoved = new List<Point3d>();
      foreach (var point3d in point3ds)
      {
        // The position after the full 3D move, used only to test for a vertex at the destination.
        var point = point3d + vector;
        var pos2d = point.ToPoint2d();
        var point2MovedOn = FindClosePoint(pos2d, Tolerance);
        if (point2MovedOn.HasValue)
        {
          // The destination vertex takes the moved z; the source point is left where it was and is
          // excluded from the plan move.
          _point2dToElevation[point2MovedOn.Value] = point.z;
          pointsMoved.Add(point3d);
        }
      }
      // Points not absorbed by a destination vertex; Except compares Point3d values, so repeated
      // inputs collapse to one.
      var pipi = point3ds.Except(pointsMoved).ToList();
      return pipi;
    }

    /// <summary>
    /// Returns the nearest stored vertex strictly closer than tolerance, or null; on equal
    /// distances the earlier candidate is kept.
    /// </summary>
    private Point2d? FindClosePoint(Point2d pos2d, double tolerance)
    {
      var boundingBox = _geomExt.GetBoundingBox(pos2d, Tolerance);
      var listCloseBy = _pointsRTree.Intersects(boundingBox)
        .Select(x => (x, x.DistanceTo(pos2d)))
        .Where(x => x.Item2 < tolerance).ToList();
      if (!listCloseBy.HasAny())
        return null;
      return listCloseBy.Aggregate((x, y) => x.Item2 < y.Item2 ? x : y).Item1;
    }
    /// <summary>
    /// Same search with the fixed Tolerance, but returns the vertex lifted to its stored elevation.
    /// </summary>
    private Point3d? FindClosePoint3d(Point2d pos2d)
    {
      var boundingBox = _geomExt.GetBoundingBox(pos2d, Tolerance);
      var listCloseBy = _pointsRTree.Intersects(boundingBox)
        .Select(x => (x, x.DistanceTo(pos2d)))
        .Where(x => x.Item2 < Tolerance).ToList();
      if (!listCloseBy.HasAny())
        return null;
      var result = listCloseBy.Aggregate((x, y) => x.Item2 < y.Item2 ? x : y);
      return new Point3d(result.Item1.x, result.Item1.y, _point2dToElevation[result.Item1]);
    }

    /// <summary>
    /// Moves each vertex in the triangulation and re-keys its elevation and point-tree entry. Then
    /// every recorded segment touching a moved end is re-created between the current end positions
    /// via AddSplitLine.
    /// </summary>
    private void MovePointsOnSegments(IList<Point3d> points, Vector2d vector)
    {
      var allVertices = new TriVertex2[CDT.VertexCount];
      CDT.GetVertices(allVertices, CDT.VertexCount);
      var verticesToKeep =
        allVertices.ToDictionary(p => (Point2d)p, p => p.Handle);
      var handles = points.Select(p => verticesToKeep[p.ToPoint2d()]).ToList();
      // Querying with the tree's own full bounds returns every stored segment; the snapshot is
      // taken before any change.
      var segments = _segmentsRTree.Contains(_segmentsRTree.getBounds()).ToList();
      var translatedSegments = new Dictionary<Point2d, Point2d>();
      for (int i = 0; i < handles.Count; i++)
      {
        var handle = handles[i];
        var point = points[i];
        var point2d = point.ToPoint2d();
        var point2dMoved = point2d + vector;
        CDT.MoveVertex(handle, point2dMoved, out _);
        // Read from the old key, then re-added under the moved key, so the elevation set by
        // ChangePointsElevation travels with the vertex.
        var elevation = _point2dToElevation[point2d];
        _point2dToElevation.Remove(point2d);
        _point2dToElevation.Add(point2dMoved, elevation);
        // A point listed twice makes this Add throw.
        translatedSegments.Add(point2d, point2dMoved);
        _pointsRTree.Delete(_geomExt.GetBoundingBox(point2d, Tolerance), point2d);
        _pointsRTree.Add(_geomExt.GetBoundingBox(point2dMoved, Tolerance), point2dMoved);
      }

      var splitLines3dList = new List<(Point3d, Point3d)>();
      foreach (var s in segments)
      {
        var aIsMoved = translatedSegments.TryGetValue(s.A, out var movedADim2);
        var bIsMoved = translatedSegments.TryGetValue(s.B, out var movedBDim2);
        // Segments with neither end moved are left untouched.
        if (!aIsMoved && !bIsMoved)
          continue;
        var start = aIsMoved ? movedADim2 : s.A;
        var end = bIsMoved ? movedBDim2 : s.B;
        var startPoint = new Point3d(start.x, start.y, _point2dToElevation[start]);
        var endPoint = new Point3d(end.x, end.y, _point2dToElevation[end]);
        splitLines3dList.Add((startPoint, endPoint));
        // Only the bookkeeping entry goes here; the replacement is inserted below.
        _segments.Remove(s);
        _segmentsRTree.Delete(_geomExt.GetBoundingBox(s, Tolerance), s);
      }
      // Added only after every old segment has left the tree, so AddSplitLine does not find and
      // split those old entries.
      foreach (var(start,end) in splitLines3dList)
        AddSplitLine(start, end);
    }

    /// <summary>
    /// Ends snap to existing vertices (with their elevation) or are added through AddPoint. The
    /// line is then cut at each crossing with a recorded constraint and at each vertex lying on it,
    /// and each piece becomes a constraint unless an equal segment is already recorded.
    /// </summary>
    public void AddSplitLine(Point3d startPoint, Point3d endPoint)
    {
      // AddPoint may itself split a constraint that the end lies on.
      var v2dStart = FindClosePoint3d(startPoint.ToPoint2d()) ?? AddPoint(startPoint);
      var v2dEnd = FindClosePoint3d(endPoint.ToPoint2d()) ?? AddPoint(endPoint);

      var start = v2dStart.ToPoint2d();
      var end = v2dEnd.ToPoint2d();

      var segment = new Segment2d(start, end); 
      var segmentBB = _geomExt.GetBoundingBox(segment, Tolerance);
      var existingSegments = _segmentsRTree.Intersects(segmentBB).ToList();
      var intersectPoints = new List<Point2d>();
      foreach (var existingSegment in existingSegments)
      {
        //intersection are split by this function
        if (existingSegment.Intersects(segment, out var centerDistance, out _))
        {
          // centerDistance is the parameter along the existing segment, e.g. existing (0,0)-(10,0)
          // crossed at (3,0) gives 0.3.
          var intersectPose2d=  existingSegment.A + (existingSegment.B -existingSegment.A)*centerDistance;
          // A crossing near an existing vertex reuses that vertex, so no near-duplicate vertex is
          // made.
          var intersectPoint2d = FindClosePoint(intersectPose2d, Tolerance) ?? intersectPose2d;
          // A snapped vertex keeps its stored z; otherwise z is interpolated along the existing
          // segment, e.g. A at 2, B at 12 and t 0.3 give 5.
          var z = _point2dToElevation.TryGetValue(intersectPoint2d, out var pointElevation)
            ? pointElevation
            : MapIntersectElevation(existingSegment, centerDistance);
          var intersectPoint3d = new Point3d(intersectPoint2d.x, intersectPoint2d.y, z);
          // Splitting the existing constraint makes the crossing a shared vertex of both lines.
          InsertPointOnConstraint(existingSegment, intersectPoint3d);
          intersectPoints.Add(intersectPoint2d);
        }
      }
      //if points are on segment, split too
      var pointsRTree = _pointsRTree.Intersects(segmentBB).ToList();
      {
        var tolerance = Math.Min(start.DistanceTo(end) / 10d, Tolerance);
        foreach (var p in pointsRTree)
        {
          if (p == start || p == end)
            continue;
          segment.Closest(p, out var centerDistance);
          // Vertices projecting exactly onto an end are skipped, since the ends are added
          // separately.
          if (centerDistance == 0 || centerDistance == 1)
            continue;
          var intersectPoint2s= segment.A +(segment.B - segment.A) * centerDistance;
          if (intersectPoint2s.DistanceTo(p) > tolerance)
            continue;
          intersectPoints.Add(p);
        }
      }
      // Sorting by parameter along the new line makes consecutive entries the ends of adjacent
      // pieces.
      var allPoints = intersectPoints.OrderBy(v =>
      {
        segment.Closest(v, out var parameter);
        return parameter;
      }).ToList();
      allPoints.Insert(0,start);
      allPoints.Add(end);
      // Distinct keeps the first occurrence, so the sorted order survives while repeats, such as a
      // crossing snapped onto an end, are removed.
      allPoints = allPoints.Distinct().ToList();
      for (int i = 0; i < allPoints.Count-1; i++)
      {
        var nextSegment = new Segment2d(allPoints[i], allPoints[i + 1]);
        var nextSegmentBB = _geomExt.GetBoundingBox(nextSegment, Tolerance);
        // A piece already recorded is not inserted again.
        if (_segmentsRTree.Intersects(nextSegmentBB).Any(s => s.Equals(nextSegment)))
          continue;
        CDT.InsertConstraint(nextSegment);
        if (!_segments.Contains(nextSegment))
        {
          _segments.Add(nextSegment);
          _segmentsRTree.Add(nextSegmentBB, nextSegment);
        }
      }
    }
    /// <summary>
    /// Linear interpolation of the two end elevations at parameter centerDistance; both ends must
    /// be keyed.
    /// </summary>
    private double MapIntersectElevation(Segment2d segment2d, double centerDistance)
    {
      var startElevation = _point2dToElevation[segment2d.A];
      var endElevation = _point2dToElevation[segment2d.B];
      return startElevation + (endElevation - startElevation) * centerDistance;
    }


    /// <summary>
    /// Replaces constraint A–B with A–P and P–B; a point equal to either end changes nothing.
    /// </summary>
    private void InsertPointOnConstraint(Segment2d segment, Point3d point3)
    {
      var point = point3.ToPoint2d();
      if (segment.A == point || segment.B == point)
        return;
      // Clears the old constraint first, so only the two halves remain.
      RemoveSegment(segment);
      // A position already keyed, such as a snapped crossing, keeps its stored elevation and is
      // not inserted twice.
      if (!_point2dToElevation.ContainsKey(point))
        InsertPointInDependencies(point3);
      var segmentAP = new Segment2d(segment.A, point);
      var segmentPB = new Segment2d(point, segment.B);
      CDT.InsertConstraint(segmentAP);
      CDT.InsertConstraint(segmentPB);
      if (!_segments.Contains(segmentAP))
      {
        _segments.Add(segmentAP);
        var boundingBox = _geomExt.GetBoundingBox(segmentAP, Tolerance);
        _segmentsRTree.Add(boundingBox, segmentAP);
      }

      if (!_segments.Contains(segmentPB))
      {
        _segments.Add(segmentPB);
        var boundingBox = _geomExt.GetBoundingBox(segmentPB, Tolerance);
        _segmentsRTree.Add(boundingBox, segmentPB);
      }
    }

    /// <summary>
    /// Adds the vertex to the triangulation, the point tree and the elevation map together; the Add
    /// throws if the position is already keyed, which is why callers check first.
    /// </summary>
    private void InsertPointInDependencies(Point3d point3)
    {
      var point = point3.ToPoint2d();
      CDT.Insert(point);
      var boundingBox = _geomExt.GetBoundingBox(point, Tolerance);
      _pointsRTree.Add(boundingBox, point);
      _point2dToElevation.Add(point, point3.z);
    }

    /// <summary>
    /// Removes a constraint by deleting its A vertex and reinserting it at the same position and
    /// elevation. That detaches every recorded segment ending at A; the others are then put back,
    /// so only the given segment is gone.
    /// </summary>
    private void RemoveSegment(Segment2d segment)
    {
      var aVertex = segment.A;
      // Collected before RemovePoint, which deletes these entries from the tree.
      var segmentsIntersects = _segmentsRTree.Intersects(_geomExt.GetBoundingBox(aVertex, Tolerance))
        .Where(s => IsSegmentContaining(s, aVertex))
        .Where(s => s != segment)
        .ToList();
      var elevation = _point2dToElevation[aVertex];
      var toDelete = new Point3d(aVertex.x, aVertex.y, elevation);
      // A must be a current vertex at its exact XY, or the handle lookup in RemovePoints throws.
      RemovePoint(toDelete);
      InsertPointInDependencies(toDelete);
      foreach (var s in segmentsIntersects)
      {
        // Skips segments already back in the set, so none is inserted twice.
        if (_segments.Contains(s))
          continue;
        CDT.InsertConstraint(s);
        _segments.Add(s);
        _segmentsRTree.Add(_geomExt.GetBoundingBox(s, Tolerance), s);
      }
    }

    /// <summary>
    /// Matches plan position exactly; the z of the argument is ignored.
    /// </summary>
    public bool ContainsPoint(Point3d point3D)
    {
      var p2d = point3D.ToPoint2d();
      return _point2dToElevation.ContainsKey(p2d);
    }

    /// <summary>
    /// Every keyed vertex lifted to its stored elevation.
    /// </summary>
    public IList<XYZ> GetVertices()
    {
      return _point2dToElevation
        .Select(v => new XYZ(v.Key.x, v.Key.y, v.Value))
        .ToList();
    }

    /// <summary>
    /// Reads constraints from the triangulation rather than from _segments, lifts their ends to
    /// stored elevations, and drops any shorter than Tolerance in 3D.
    /// </summary>
    public IList<Line> GetConstraints()
    {
      var constrainedEdges = new Segment2d[CDT.ConstrainedEdgeCount];
      CDT.GetConstraints(constrainedEdges, CDT.ConstrainedEdgeCount);
      var results = new List<Line>();
      foreach(var edge in constrainedEdges)
      {
        var v1 = new XYZ(edge.A.x, edge.A.y, _point2dToElevation[edge.A]);
        var v2 = new XYZ(edge.B.x, edge.B.y, _point2dToElevation[edge.B]);
        if (v1.DistanceTo(v2) < Tolerance)
          continue;
        var line = Line.CreateBound(v1, v2);
        results.Add(line);
      }
      return results;
    }

    /// <summary>
    /// Each triangle contributes three edges; Distinct merges edges shared by two triangles as far
    /// as TopologyEdge equality treats them as the same.
    /// </summary>
    public IList<Line> GetEdges()
    {
      var tris = new Triangle2d[CDT.TriangleCount];
      CDT.GetTriangles(tris, CDT.TriangleCount);
      var linesWithDuplicates = new List<TopologyEdge>();
      foreach (var tri in tris)
      {
        linesWithDuplicates.Add(new TopologyEdge(tri.A, tri.B));
        linesWithDuplicates.Add(new TopologyEdge(tri.A, tri.C));
        linesWithDuplicates.Add(new TopologyEdge(tri.B, tri.C));
      }
      return linesWithDuplicates
        .Distinct()
        .Select(GetLineFromEdge)
        .Where(l => l != null)
        .ToList();
    }

    /// <summary>
    /// Returns null when the 3D length is under Tolerance, and callers filter that out.
    /// </summary>
    private Line GetLineFromEdge(TopologyEdge e)
    {
      var end0Elevation = _point2dToElevation[e.Start];
      var end1Elevation = _point2dToElevation[e.End];
      var lineEnd0 = new XYZ(e.Start.x, e.Start.y, end0Elevation);
      var lineEnd1 = new XYZ(e.End.x, e.End.y, end1Elevation);
      if (lineEnd0.DistanceTo(lineEnd1) < Tolerance)
        return null;
      return Autodesk.Revit.DB.Line.CreateBound(lineEnd0, lineEnd1);
    }

    /// <summary>
    /// The steps are ordered: the triangles feed the edge list, borders and triangle tree, and the
    /// split-line ids are synced with the constraints last.
    /// </summary>
    public void UpdateGeometryData()
    {
      //Recompute the list of edges and triangles but keep if possible existing Lines and Tris intact
      var triangles2d = GetTriangles();
      var edges = GetEdgesDupplicated(triangles2d);
      UpdateEdgesAndTrianglesSurface(triangles2d, edges);
      ClearFromEmptySegments();
    }

    /// <summary>
    /// Syncs split-line ids with the current constraints: new constraints take the next id,
    /// constraints that still exist keep theirs, and vanished ones lose their entry.
    /// </summary>
    private void ClearFromEmptySegments()
    {
      var constrainedEdges = new Segment2d[CDT.ConstrainedEdgeCount];
      CDT.GetConstraints(constrainedEdges, CDT.ConstrainedEdgeCount);
      var remainingSegments = constrainedEdges.Select(edge => new TopologyEdge(edge.A, edge.B)).ToHashSet();
      foreach (var seg in remainingSegments)
      {
        if(!_splitLines.ContainsKey(seg))
          _splitLines.Add(seg, _idGenerator.Next());
      }
      // Materialized before the loop, because removing from a Dictionary while enumerating it
      // throws.
      var toRemoves = _splitLines.Select(s => s.Key).ToList().Where(v => !remainingSegments.Contains(v)).ToList();
      foreach(var tr in toRemoves)
        _splitLines.Remove(tr);
    }

    public IList<Triangle2d> GetTriangles()
    {
      var tris = new Triangle2d[CDT.TriangleCount];
      CDT.GetTriangles(tris, CDT.TriangleCount);
      return tris;
    }
    private void UpdateEdgesAndTrianglesSurface(IList<Triangle2d> triangles, IList<TopologyEdge> edges)
    {
      // Borders must be computed from the duplicated edge list, since a shared edge has to appear
      // twice to be recognized as interior.
      var lineBorders = GetLinesBorders(edges);
      var borders = GetBorderPoints(lineBorders);
      // The triangle tree is diffed before _edges and the border fields are replaced.
      UpdateTriangleIntersectTree(triangles);
      _borderPoints = borders;
      _borders = lineBorders;
      _edges = edges;
    }
    /// <summary>
    /// Only new triangles are added and vanished ones deleted; triangles compare in 3D, so an
    /// elevation change counts as a new triangle.
    /// </summary>
    private void UpdateTriangleIntersectTree(IList<Triangle2d> triangles)
    {
      var tris = triangles.Select(t => new Triangle3d(
        new Point3d(t.A.x, t.A.y, _point2dToElevation[t.A]),
        new Point3d(t.B.x, t.B.y, _point2dToElevation[t.B]),
        new Point3d(t.C.x, t.C.y, _point2dToElevation[t.C]))).ToHashSet();
      // Materialized first so the trees and sets aren't changed while a query over them is being
      // enumerated.
      foreach (var t in tris.Where(t => !_triangles.Contains(t)).ToList())
      {
        var bb = _geomExt.GetBoundingBox(t, Tolerance);
        _trianglesRTree.Add(bb, t);
      }
      foreach (var t in _triangles.Where(t => !tris.Contains(t)).ToList())
      {
        var bb = _geomExt.GetBoundingBox(t, Tolerance);
        _trianglesRTree.Delete(bb, t);
      }
      _triangles = tris;
    }
    private HashSet<Point2d> GetBorderPoints(IList<TopologyEdge> lines)
    {
      var borders = new HashSet<Point2d>();
      foreach (var edge in lines)
      {
        borders.Add(edge.Start);
        borders.Add(edge.End);
      }
      return borders;
    }
    /// <summary>
    /// Slots 3i to 3i+2 hold the three edges of triangle i, so an edge shared by two triangles
    /// appears twice.
    /// </summary>
    private IList<TopologyEdge> GetEdgesDupplicated(IList<Triangle2d> triangles)
    {
      var edges = new TopologyEdge[triangles.Count*3];
      for (var i = 0; i <triangles.Count;i++) 
      {
        var tri = triangles[i];
        edges[3 * i] = new TopologyEdge(tri.A, tri.B);
        edges[3 * i + 1] = new TopologyEdge(tri.A, tri.C);
        edges[3 * i + 2] = new TopologyEdge(tri.B, tri.C);
      }
      return edges;
    }

    /// <summary>
    /// An edge that occurs exactly once belongs to a single triangle and lies on the boundary; this
    /// relies on TopologyEdge equality matching the same edge seen from both triangles.
    /// </summary>
    private IList<TopologyEdge> GetLinesBorders(IList<TopologyEdge> edges)
    {
      return edges
        .GroupBy(e => e)
        .Where(g => g.Count() == 1)
        .Select(g => g.Single()).ToList();
    }

    /// <summary>
    /// Only as current as the last UpdateGeometryData.
    /// </summary>
    public bool IsBorderPoint(XYZ point)
    {
      return _borderPoints.Contains(point.XyzToPoint2d());
    }
    /// <summary>
    /// Candidates come from a small 0.001 box in plan, then must be within Tolerance in 3D; the
    /// nearest is returned, or null if none qualifies.
    /// </summary>
    public XYZ GetClosestPoint(XYZ point)
    {
      var startPoint = point.XyzToPoint2d();
      var boundingBoxClosestPoint = _geomExt.GetBoundingBox(startPoint, 0.001);
      var closePoint = _pointsRTree.Intersects(boundingBoxClosestPoint).Select(v => new XYZ(v.x,v.y, _point2dToElevation[v]))
        .Select(xyz => (xyz,xyz.DistanceTo(point)))
        .Where(xyz => xyz.Item2<Tolerance) 
        .ToList();
      if (!closePoint.HasAny())
        return null;
      return closePoint.Aggregate((x,y) => x.Item2 < y.Item2 ? x : y).xyz;
    }

    /// <summary>
    /// Projected to z = 0 from _edges, which lists a shared edge once per triangle.
    /// </summary>
    public IList<Curve> GetFlatCurves()
    {
      return _edges.Select(GetFlatLineFromEdge).Where(l => l != null).ToList();
    }
    private Curve GetFlatLineFromEdge(TopologyEdge e)
    {
      var lineEnd0 = new XYZ(e.Start.x, e.Start.y, 0d);
      var lineEnd1 = new XYZ(e.End.x, e.End.y, 0d);
      if (lineEnd0.DistanceTo(lineEnd1) < Tolerance)
        return null;
      return Line.CreateBound(lineEnd0, lineEnd1);
    }

    /// <summary>
    /// One face per current triangle, with vertices lifted to their stored elevations.
    /// </summary>
    public Mesh GetMesh()
    {
      var tris = new Triangle2d[CDT.TriangleCount];
      CDT.GetTriangles(tris, CDT.TriangleCount);
      var faces = new List<TessellatedFace>();
      foreach (var tri in tris)
      {
        var f = new TessellatedFace(Enumerable.Range(0, 3).Select(i => tri[i])
          .Select(p => new XYZ(p.x, p.y,_point2dToElevation[p])).ToList(), ElementId.InvalidElementId);
        faces.Add(f);
      }
      return GetTesselatedFaceSetShape(faces);
    }

    /// <summary>
    /// Any exception during the build gives null, as does a result that contains no Mesh.
    /// </summary>
    private Mesh GetTesselatedFaceSetShape(IList<TessellatedFace> tessellatedFaces)
    {
      try
      {
        var tsb = new TessellatedShapeBuilder();
        // Faces are added between the open and close calls, with Mesh as both the target and the
        // fallback.
        tsb.OpenConnectedFaceSet(true);
        foreach (var face in tessellatedFaces)
          tsb.AddFace(face);
      
        tsb.CloseConnectedFaceSet();
        tsb.Target = TessellatedShapeBuilderTarget.Mesh;
        tsb.Fallback = TessellatedShapeBuilderFallback.Mesh;
        tsb.Build();
        var tsr = tsb.GetBuildResult();
        return tsr.GetGeometricalObjects().FirstOrDefault(x => x is Mesh) as Mesh;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Built from the border edges of the last UpdateGeometryData.
    /// </summary>
    public IList<Line> GetLineBorders()
    {
      return _borders.Select(GetLineFromEdge).Where(l => l != null).ToList();
    }

    /// <summary>
    /// Current constraints from the triangulation; degenerate ones are dropped by GetLineFromEdge.
    /// </summary>
    public IList<Line> GetCreasesAsLines()
    {
      var constrainedEdges = new Segment2d[CDT.ConstrainedEdgeCount];
      CDT.GetConstraints(constrainedEdges, CDT.ConstrainedEdgeCount);
      return constrainedEdges.Select(GetLineFromEdge).Where(l => l != null).ToList();
    }

    /// <summary>
    /// Same as the TopologyEdge overload, for constraint segments.
    /// </summary>
    private Line GetLineFromEdge(Segment2d e)
    {
      var start = new XYZ(e.A.x, e.A.y, _point2dToElevation[e.A]);
      var end = new XYZ(e.B.x, e.B.y, _point2dToElevation[e.B]);
      if (start.DistanceTo(end) < Tolerance)
        return null;
      return Line.CreateBound(start, end);
    }
    
    /// <summary>
    /// Remove segments that share the same vertices as the revit lines
    /// </summary>
    public void RemoveCreases(IList<Line> lines)
    {
      //1) find segments corresponding to the Lines
      var segments = _segmentsRTree.Contains(_segmentsRTree.getBounds()).ToList();
      // Lazy until the ToList below, so every match is found against the snapshot before any
      // segment is removed.
      var createsToRemoves = lines.Select(l => GetCorrespondingSegment(l, segments)).Where(s => s.HasValue).Select(s => s.Value);
      //2) remove those segments
      foreach (var s in createsToRemoves.ToList())
        RemoveSegment(s);
    }

    /// <summary>
    /// Both line ends must sit within 1e-05 of a vertex in plan and on different vertices; returns
    /// the first recorded segment joining them in either direction, or null.
    /// </summary>
    private Segment2d? GetCorrespondingSegment(Line revitLines, IList<Segment2d> segments)
    {
      var end0 = FindClosePoint(revitLines.GetEndPoint(0).XyzToPoint2d(), 1e-05);
      if (!end0.HasValue)
        return null;
      var end1 = FindClosePoint(revitLines.GetEndPoint(1).XyzToPoint2d(), 1e-05);
      if (!end1.HasValue)
        return null;
      if (end0 == end1)
        return null;
      foreach (var s in segments)
        if (Contains(s, end0.Value, end1.Value))
          return s;
      return null;
    }

    private bool Contains(Segment2d segment, Point2d point0, Point2d point1)
      =>segment.A == point0 && segment.B == point1  || segment.A == point1 && segment.B == point0;

    /// <summary>
    /// All keyed vertices minus the border points of the last UpdateGeometryData.
    /// </summary>
    public int GetInteriorPointsCount()
    {
      return _point2dToElevation.Count - _borderPoints.Count;
    }

    /// <summary>
    /// Removes a random share of interior vertices; the fixed seed 0 makes the same state give the
    /// same removals. With 100 interior points and 0.75 kept, 25 are targeted.
    /// </summary>
    public void Simplify(double percentageValueToKeep)
    {
      var random = new Random(0);
      var points = GetInteriorVertex();
      var numberOfPointsToRemove = (int)((1d - percentageValueToKeep) * points.Count);
      if (numberOfPointsToRemove == 0)
        return;
      var randomSequences = new HashSet<int>();
      var safeguards = 0;
      while (true)
      {
        safeguards++;
        // Stops once enough distinct indices are drawn, or after three draws per target, e.g. 75
        // for 25, so repeated draws can leave fewer removals.
        if (safeguards > numberOfPointsToRemove*3 || randomSequences.Count == numberOfPointsToRemove)
          break;
        var element = random.Next(0, points.Count - 1);
        randomSequences.Add(element);
      }
      // Each removal also drops the recorded segments ending at that vertex.
      foreach (var index in randomSequences)
      {
        var p2D = points[index];
        var p = new Point3d(p2D.x, p2D.y, _point2dToElevation[p2D]);
        RemovePoint(p);
      }
    }

    /// <summary>
    /// Keyed vertices not in the border set of the last update.
    /// </summary>
    private IList<Point2d> GetInteriorVertex()
    {
      return _point2dToElevation
        .Select(p => p.Key)
        .Except(_borderPoints).ToList();
    }

    /// <summary>
    /// Both ends must snap within Tolerance to distinct existing vertices, or the line is skipped;
    /// the snapped vertices keep their elevations.
    /// </summary>
    public void InsertSplitLines(IList<Line> lines)
    {
      foreach (var l in lines)
      {
        var a = FindClosePoint(l.GetEndPoint(0).XyzToPoint2d(), Tolerance);
        if(!a.HasValue) continue;
        var b = FindClosePoint(l.GetEndPoint(1).XyzToPoint2d(), Tolerance);
        if(!b.HasValue) continue;
        if (a == b) continue;
        AddSplitLine(new Point3d(a.Value.x, a.Value.y, _point2dToElevation[a.Value]),new Point3d(b.Value.x, b.Value.y, _point2dToElevation[b.Value]));
      }
    }
    public IList<Point3d> GetPoints3D()
    {
      return _point2dToElevation.Select(p => new Point3d(p.Key.x, p.Key.y, p.Value)).ToList();
    }

    /// <summary>
    /// False for an empty triangulation or one with no triangles yet.
    /// </summary>
    public bool IsElemValid()
    {
      return CDT.TriangleCount > 0;
    }

    /// <summary>
    /// Find if a ray is intersecting with the DelaunayTriangulation
    /// </summary>
    /// <param name="origin">The origin of the ray</param>
    /// <param name="direction">The direction of the ray</param>
    /// <returns>returns the Mesh and Point on intersect, null if no intersection happened</returns>
    public (Mesh, Point3d?) IntersectWithRay(Point3d origin, Vector3d direction)
    {
      // The ray becomes a very long segment, used only to pick candidate triangles from the tree.
      var infinity = 1e12;
      var segment3d = new Segment3d(origin, origin + (direction * infinity));
      var bb = _geomExt.GetBoundingBox(segment3d, Tolerance);
      // Candidates come from both the overlapping and the contained queries of the triangle tree,
      // and each is tested exactly against the ray.
      var listCloseBy = _trianglesRTree.Intersects(bb).Concat(_trianglesRTree.Contains(bb)).ToList()
        .Select(a => (a, IntersectRayTriangle(a, origin, direction)))
        .Where(t => t.Item2 != null)
        .Select(t => (t.a, t.Item2.Value)).ToList();
      if (!listCloseBy.HasAny())
        return (null,null);

      // The hit nearest the ray origin wins, and its triangle is returned as a one-face mesh.
      var  (tri, minPoint) = listCloseBy.Select(o => (o, Point3d.Distance(origin, o.Item2))).Aggregate((x, y) => x.Item2 < y.Item2 ? x : y).Item1;
      return (GetMesh(tri), minPoint);
    }

    /// <summary>
    /// Reuses the tessellation path, so it can return null as well.
    /// </summary>
    private Mesh GetMesh(Triangle3d tri3d)
    {
      var face = new TessellatedFace(new List<XYZ>() {tri3d.A.ToXyz(),tri3d.B.ToXyz(),tri3d.C.ToXyz()},ElementId.InvalidElementId);
      return GetTesselatedFaceSetShape(new List<TessellatedFace> { face });
    }

    /// <summary>
    /// Möller–Trumbore test: returns the hit point, or null when the ray is parallel to the plane
    /// (|det| under 1e-5), falls outside the triangle beyond the epsilon slack, or lies behind or
    /// at the origin.
    /// </summary>
    private Point3d? IntersectRayTriangle(Triangle3d triangle, Point3d orig, Vector3d vector)
    {
      const double epsilon = 1e-5;

      // Vectors from p1 to p2/p3 (edges)
      Vector3d e1, e2;

      Vector3d p, q, t;
      double det, invDet, u, v;

      //Find vectors for two edges sharing V1
      e1 = (triangle.B - triangle.A).ToVector3d();
      e2 = (triangle.C - triangle.A).ToVector3d();

      //Begin calculating determinant - also used to calculate u parameter
      p = vector.Cross(e2);

      //if determinant is near zero, ray lies in plane of triangle
      det = Vector3d.Dot(e1, p);

      //NOT CULLING
      if (det > -epsilon && det < epsilon) { return null; }
      // The inverse is computed once and multiplies u, v and the distance.
      invDet = 1 / det;

      //calculate distance from V1 to ray origin
      t = (orig - triangle.A).ToVector3d();

      //Calculate u parameter and test bound
      u = invDet * Vector3d.Dot(t, p);

      //The intersection lies outside of the triangle
      if (u is < 0 and < -epsilon or > 1 and > 1 + epsilon) { return null; }

      //Prepare to test v parameter
      q = Vector3d.Cross(t, e1);

      //Calculate V parameter and test bound
      v = invDet * Vector3d.Dot(vector, q);

      //The intersection lies outside of the triangle
      if (v is < 0 and < -epsilon || u + v  is > 1 and > 1 + epsilon) { return null; }

      // Ray parameter in units of the direction's length, e.g. origin (0,0,10), direction (0,0,-1)
      // and a triangle in z = 0 give 10 and the hit (0,0,0).
      double distance = invDet * Vector3d.Dot(e2, q);

      return distance < epsilon ? null : orig + (vector * distance); //Ray Intersection
    }

    /// <summary>
    /// Ids come from the last ClearFromEmptySegments; edges shorter than Tolerance are dropped.
    /// </summary>
    public IList<(Line,uint)> GetSplitLinesWithIndex()
    {
      return _splitLines
        .Select(s => (GetLine(s.Key),s.Value))
        .Where(l => l.Item1 != null).ToList();
    }

    /// <summary>
    /// Checks plan length, unlike GetLineFromEdge, which checks the 3D length.
    /// </summary>
    private Line GetLine(TopologyEdge line)
    {
      if (line.Start.DistanceTo(line.End) < Tolerance)
        return null;
      return Line.CreateBound(
        new XYZ(line.Start.x, line.Start.y, _point2dToElevation[line.Start]),
        new XYZ(line.End.x, line.End.y, _point2dToElevation[line.End]));
    }

    /// <summary>
    /// An independent copy: the triangulation, the elevations, the trees and the caches are copied;
    /// the id generator is shared, so split-line ids stay unique across the copies.
    /// </summary>
    public ConstrainedDelaunayTriangulation Copy()
    {
      // The initializer runs after the private constructor and overwrites the field defaults it
      // left.
      return new ConstrainedDelaunayTriangulation(CDT.Copy())
      {
        _point2dToElevation = _deepCopy(_point2dToElevation),
        _pointsRTree = _deepCopy(_pointsRTree),
        _segmentsRTree = _deepCopy(_segmentsRTree),
        _trianglesRTree = _deepCopy(_trianglesRTree),
        _borderPoints = new HashSet<Point2d>(_borderPoints),
        _borders = _borders.ToList(),
        _edges = _edges.ToList(),
        _triangles = new HashSet<Triangle3d>(_triangles),
        _splitLines = _deepCopy(_splitLines),
        _segments = new HashSet<Segment2d>(_segments),
        _idGenerator = _idGenerator
      };
    }

    /// <summary>
    /// Rebuilt by re-adding every element under a freshly computed padded box, which matches how
    /// the source tree stored them.
    /// </summary>
    private RTree<Triangle3d>  _deepCopy(RTree<Triangle3d> tree)
    {
      var res=  new RTree<Triangle3d>();
      foreach (var element in tree.Contains(tree.getBounds()))
      {
        var bb = _geomExt.GetBoundingBox(element, Tolerance);
        res.Add(bb, element);
      }
      return res;
    }
    
    private RTree<Segment2d>  _deepCopy(RTree<Segment2d> tree)
    {
      var res=  new RTree<Segment2d>();
      foreach (var element in tree.Contains(tree.getBounds()))
      {
        var bb = _geomExt.GetBoundingBox(element, Tolerance);
        res.Add(bb, element);
      }
      return res;
    }
    private RTree<Point2d>  _deepCopy(RTree<Point2d> tree)
    {
      var res=  new RTree<Point2d>();
      foreach (var element in tree.Contains(tree.getBounds()))
      {
        var bb = _geomExt.GetBoundingBox(element, Tolerance);
        res.Add(bb, element);
      }
      return res;
    }
    
    /// <summary>
    /// Copies the entries into a new dictionary; the keys and values themselves are not cloned.
    /// </summary>
    private Dictionary<T,Y> _deepCopy<T, Y>(Dictionary<T,Y> dictionary)
    {
      return dictionary.ToDictionary(v => v.Key, v => v.Value);
    }

    /// <summary>
    /// Empties the triangulation and every store; _geomExt and _idGenerator are kept, so the next
    /// split-line ids continue from the same generator.
    /// </summary>
    public void Reset()
    {
      CDT = new ConstrainedDelaunayTriangulation2<EEK>();
      _point2dToElevation = new Dictionary<Point2d, double>();
      _pointsRTree = new RTree<Point2d>();
      _segmentsRTree = new RTree<Segment2d>();
      _borderPoints = new HashSet<Point2d>();
      _borders = new List<TopologyEdge>();
      _edges = new List<TopologyEdge>();
      _triangles = new HashSet<Triangle3d>();
      _trianglesRTree = new RTree<Triangle3d>();
      _splitLines = new Dictionary<TopologyEdge, uint>();
      _segments = new HashSet<Segment2d>();
    }

    /// <summary>
    /// Exact plan-position lookup; throws KeyNotFoundException for a position that is not a vertex.
    /// </summary>
    public double GetElevation(Point2d point)
    {
      return _point2dToElevation[point];
    }
  }
}
