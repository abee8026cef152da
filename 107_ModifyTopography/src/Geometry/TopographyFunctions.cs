/*
 * Slices a topography along vertical planes and edits its points inside Revit. Slicing works in
 * three ways: clipping the element's geometry with a rotated section box in a temporary 3D view,
 * intersecting the triangles of a Revit Mesh, or cutting a g3 DMesh3 into sampled DCurve3 rows.
 * Most point editors follow the same order: deduplicate and region-filter the incoming points,
 * start a TopographyEditScope on the surface, delete and add points in separate transactions that
 * use TopographyFailuresPreprocessor, commit the scope, then refresh the point counts in the
 * window. The region filter keeps points inside GridSettings.RegionExtrusion when InvertRegion is
 * false, and keeps points outside it when InvertRegion is true.
 */
using StateController = ModifyTopography.Common.Entities.StateController;
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using static ModifyTopography.Events.Failures;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry.Triangulation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Line2d = g3.Line2d;
using FlatTransform = Autodesk.Revit.DB.Transform;


namespace ModifyTopography.Geometry
{
    // Functions to work with topography using Revit API
    internal static class TopographyFunctions
    {
        /// <summary>
        /// Chains unordered boundary edges into closed CurveLoops. Edge B follows edge A when
        /// B.DescriptorA equals A.DescriptorB. Each chain becomes a polygon through the PointA
        /// values of its edges, with near-duplicate vertices dropped. The edges are removed from
        /// the caller's list as they are consumed, so the list passed in is empty on return.
        /// </summary>
        public static List<CurveLoop> SplitBoundaryEdgesToCurveLoops(this List<TriangleEdge> boundaryEdges)
        {
            // Empty input returns at once, so the FirstOrDefault below always gets an edge.
            if (!boundaryEdges.Any())
                return new List<CurveLoop>();
            var curveLoops  = new List<CurveLoop>();
            var boundaryEdgesLoops = new List<List<TriangleEdge>>();
            var currentBoundaryEdgesLoop = new List<TriangleEdge>();
            var currentBoundaryEdge = boundaryEdges.FirstOrDefault();
            currentBoundaryEdgesLoop.Add(currentBoundaryEdge);
            while (true)
            {
                // Removing the current edge before searching keeps it from being found again as
                // its own successor.
                boundaryEdges.Remove(currentBoundaryEdge);
                var nextBoundaryEdge =
                    boundaryEdges.FirstOrDefault(x => x.DescriptorA.Equals(currentBoundaryEdge.DescriptorB));
                // A null successor ends the chain because no remaining edge starts where this one
                // ends. The chain is stored and a new one is seeded from whatever edge is left.
                if (nextBoundaryEdge != null)
                    currentBoundaryEdge = nextBoundaryEdge;
                else
                {
                    boundaryEdgesLoops.Add(currentBoundaryEdgesLoop);
                    if (!boundaryEdges.Any())
                        break;
                    currentBoundaryEdge = boundaryEdges.First();
                    currentBoundaryEdgesLoop = new List<TriangleEdge>();
                }
                // This also adds the seed edge of a newly started chain, so each chain begins with
                // its first edge.
                currentBoundaryEdgesLoop.Add(currentBoundaryEdge);
            }

            // Chains are turned into loops in parallel and added under a lock, so the order of the
            // returned loops depends on thread timing, not on edge order.
            Parallel.For(0, boundaryEdgesLoops.Count, i =>
            {
                // Consecutive edges share endpoints, so taking only PointA from each edge gives
                // each polygon vertex exactly once.
                var orderedVertices = boundaryEdgesLoops[i].Select(x => x.PointA).ToList();
                var j = 0;
                // Collapses runs of close vertices. If vertex j lies within ShortCurveTolerance of
                // the next vertex, the next one is removed and j is kept, so the check repeats
                // against the new neighbour. Example: with a tolerance of 0.01, the points 0,
                // 0.005, 1 along X become 0, 1. For the last vertex the neighbour is index 0,
                // which is removed in the same way.
                while (j < orderedVertices.Count)
                {
                    // The last vertex pairs with the first, so the closing segment is checked too.
                    var lastPointIndex = j.Equals(orderedVertices.Count - 1)
                        ? 0
                        : j + 1;

                    var currentCurveLength = orderedVertices[j].DistanceTo(orderedVertices[lastPointIndex]);
                    // If length with distance beteen 2 points less than epsilon value then 1 point will remove
                    if (currentCurveLength >= GeometrySettings.ShortCurveTolerance)
                    {
                        j++;
                    }
                    else
                    {
                        orderedVertices.RemoveAt(lastPointIndex);
                    }
                }

                var curveLoop = new CurveLoop();
                for (int y = 0; y < orderedVertices.Count; y++)
                {
                    var p = y.Equals(orderedVertices.Count - 1) ? 0 : y + 1;
                    // Line.CreateBound or Append can throw for a segment that is too short or does
                    // not connect. The segment is then skipped, and a loop left open by the gap is
                    // dropped by the IsOpen filter below.
                    try
                    {
                        Curve line = Line.CreateBound(orderedVertices[y], orderedVertices[p]);
                        curveLoop.Append(line);
                    }
                    catch { }
                }
                // Fewer than three segments cannot enclose an area, so such chains produce no
                // loop.
                if (curveLoop.Count() < 3) return;
                lock (curveLoops)
                    curveLoops.Add(curveLoop);
            });
            curveLoops = curveLoops.Where(x => x != null).Where(x => !x.IsOpen()).ToList();
            return curveLoops;
        }

        /// <summary>
        /// Get path CurveLoops with vertically cutting topography surface by vertical plane
        /// </summary>
        /// <param name="topographySurface"></param>
        /// <param name="view3D"></param>
        /// <param name="cuttingPlane"></param>
        public static List<CurveLoop> SliceByVerticalPlane(TopographySurface topographySurface, View3D view3D,
            Plane cuttingPlane)
        {
            // Needs an open transaction, because it turns off the crop box, sets a section box on
            // view3D and regenerates. SliceTopographyPlanes supplies that transaction and rolls it
            // back.
            var doc = topographySurface.Document;
            var boundingBox = topographySurface.get_BoundingBox(null);
            var center = (boundingBox.Min + boundingBox.Max) / 2;
            // The plan diagonal of the surface's bounding box is used as a margin, so the box
            // grows by a full diagonal on each side in X and Y.
            var originalDiagonalLength = boundingBox.Min
                .Flat()
                .DistanceTo(boundingBox.Max.Flat());
            // Section box size is additionally increased
            boundingBox.Min += new XYZ(-1, -1, 0) * originalDiagonalLength;
            // After this the box spans three diagonals in X and Y. This keeps the topography
            // inside the box whatever rotation is applied next.
            boundingBox.Max += new XYZ(1, 1, 0) * originalDiagonalLength;
            //The section box height is additionally increased
            boundingBox.Min -= XYZ.BasisZ;
            // One unit of extra height above and below keeps the surface's lowest and highest
            // points clear of the box's bottom and top planes.
            boundingBox.Max += XYZ.BasisZ;
            // Rotating about the Z axis by the angle from BasisX to the plane's XVec lines up the
            // box's local X axis with the cutting plane's horizontal direction.
            var angle = GeometryFunctions.GetAngleBetweenVectors(XYZ.BasisX, cuttingPlane.XVec);
            var rotate = FlatTransform.CreateRotationAtPoint(XYZ.BasisZ, angle, center);
            boundingBox.Transform = rotate;

            // Midpoint of the bottom plane of the section box
            var minPoint = boundingBox.Transform.OfPoint(new XYZ(boundingBox.Min.X, boundingBox.Min.Y, 0));
            // Min and Max stay in box-local coordinates. These two points are the ends of the
            // box's min-Y edge at Z = 0, mapped to model space by the rotation.
            var maxPoint = boundingBox.Transform.OfPoint(new XYZ(boundingBox.Max.X, boundingBox.Min.Y, 0));
            var midPoint = (minPoint + maxPoint) / 2;

            // Projecting the edge midpoint onto the cutting plane gives the direction and distance
            // needed to bring that side of the box up to the plane.
            var projectionPoint = cuttingPlane.ProjectOnto(midPoint);
            var offsetDirection = projectionPoint
                .Subtract(midPoint)
                .Normalize();
            // The move stops GeometrySettings.BoundingBoxOffset short of the plane. If the
            // midpoint is already closer than the offset, the distance is negative and the move
            // goes the other way.
            var offsetDistance = projectionPoint.DistanceTo(midPoint) - GeometrySettings.BoundingBoxOffset;
            var move = FlatTransform.CreateTranslation(offsetDirection * offsetDistance);
            // Translation is applied after the rotation, so Min and Max stay local and only the
            // transform carries the box into place.
            boundingBox.Transform = move.Multiply(rotate);
            
            view3D.CropBoxActive = false;
            view3D.IsSectionBoxActive = true;
            view3D.SetSectionBox(boundingBox);
            // Regenerate applies the new section box before the geometry is read below.
            doc.Regenerate();
            // Identifying points that slightly exceed lower limit of section box
            var bottomElevation = boundingBox.Min.Z + 0.01;

            // Get geometry from Revit
            var boundaryOptions = new Options { View = view3D };
            // The view is passed in the options, so the geometry is taken as it appears in the
            // sectioned view rather than as the full element.
            var boundingGeometry = topographySurface.get_Geometry(boundaryOptions);

            // Collect the solids from geometry
            var solids = boundingGeometry
                .Where(x => x is Solid)
                .Cast<Solid>()
                .Select(x => SolidUtils.Clone(x))
                .ToList();
            // No solids means the box did not cut the surface into a solid, and the result is
            // empty.
            if (!solids.Any())
                return new List<CurveLoop>();

            var curveLoops = new List<CurveLoop>();
            foreach (var solid in solids)
            {
                // Collect all curves in solid
                var curves = solid.Edges
                    .Cast<Edge>()
                    .Select(edge => edge.AsCurve())
                    .ToList();
                // Find curves that lower than section box
                var curvesOutOfSectionBox = curves
                    .Where(x => Enumerable.Range(0, 2)
                        .Select(i => x.GetEndPoint(i))
                        .Any(point => point.Z <= bottomElevation)).ToList();
                // Get curves inside section box
                var curvesInsideSectionBox = curves.Except(curvesOutOfSectionBox).ToList();
                // Create curve loops from curves
                var curveLoop = CurveFunctions
                    .CreateCurveLoops(curvesInsideSectionBox)
                    .Where(x => x != null)
                    .ToList();
                // Edges with an endpoint at or below bottomElevation lie on the box's bottom plane
                // and are left out, so the loops are built only from the cut profile and the
                // remaining faces.
                curveLoops.AddRange(curveLoop);
            }
            return curveLoops;
        }

        /// <summary>
        /// Get cutting planes with vertically cutting topography surface by vertical planes
        /// </summary>
        /// <param name="cuttingPlanes"></param>
        public static List<List<CurveLoop>> SliceTopographyPlanes(List<Plane> cuttingPlanes)
        {
            // Holds one entry per plane that produced loops. Planes that produce nothing are
            // skipped, so the index of an entry may not match the index of its plane in
            // cuttingPlanes.
            var result = new List<List<CurveLoop>>();
            using (var transaction = new Transaction(GlobalSettings.Document))
            {
                // The transaction exists only to let SliceByVerticalPlane change the temporary
                // view.
                transaction.Start("Modify Topography Command");
                foreach (var plane in cuttingPlanes)
                {
                    var curveLoops = SliceByVerticalPlane(
                        ModifyTopographyEntities.TopoContainer.TopographySurface, PluginSettings.TempView3D, plane);
                    if (curveLoops.Any())
                        result.Add(curveLoops);
                }
                // The rollback undoes the section box and view changes. The curve loops already
                // read stay in memory, so only the geometry results survive.
                transaction.RollBack();
            }
            return result;
        }

        /// <summary>
        /// Cuts a Revit mesh with a plane by hand. Each triangle that straddles the plane gives the
        /// two points where its edges cross it. The points are ordered along the plane's XVec and
        /// grouped into polylines, and a new group starts wherever the path between two neighbours
        /// leaves the straddling triangles in plan. The groups come back as open CurveLoops with no
        /// closing segment.
        /// </summary>
        public static List<CurveLoop> SplitMeshByVerticalPlane(Autodesk.Revit.DB.Mesh mesh, Plane plane)
        {
            var meshTrianglesBag = new ConcurrentBag<MeshTriangle>();
            var intersectionPointsBag = new ConcurrentBag<XYZ>();
            // Triangles are tested in parallel, so the concurrent bags have no defined order. The
            // sorting further down supplies the order.
            Parallel.For(0, mesh.NumTriangles, (i) =>
            {
                var meshTriangle = mesh.get_Triangle(i);
                // The signed distance of each vertex is normal · (vertex − origin). A vertex
                // exactly on the plane counts as being on the non-negative side.
                var trianglePoints = Enumerable.Range(0, 3)
                    .Select(j => meshTriangle.get_Vertex(j))
                    .Select(x => (distance: plane.Normal.DotProduct(x.Subtract(plane.Origin)), vertex: x))
                    .ToList();
                // One vertex on the non-negative side and two on the negative side means the plane
                // crosses the two edges that leave the lone vertex. Triangles with all three
                // vertices on one side are ignored.
                if (trianglePoints.Where(x => x.distance >= 0).Count().Equals(1) &&
                    trianglePoints.Where(x => x.distance < 0).Count().Equals(2))
                {
                    var targetPoint = trianglePoints.First(x => x.distance >= 0).vertex;
                    var oppositeTrianglePoints = trianglePoints.Where(x => x.distance < 0).Select(x => x.vertex).ToList();
                    foreach (var oppositeTrianglePoint in oppositeTrianglePoints)
                    {
                        var direction = oppositeTrianglePoint.Subtract(targetPoint).Normalize();
                        // The direction is normalized, so the line parameter inside the helper is
                        // a true distance along the edge from targetPoint.
                        var intersectionPoint = GetIntersectionWithLineAndPlane(targetPoint, direction, plane);
                        intersectionPointsBag.Add(intersectionPoint);
                    }
                    // Only straddling triangles are kept. They later decide whether the gap
                    // between two consecutive points is still on the surface.
                    meshTrianglesBag.Add(meshTriangle);
                }
                else if (trianglePoints.Where(x => x.distance >= 0).Count().Equals(2) &&
                         trianglePoints.Where(x => x.distance < 0).Count().Equals(1))
                {
                    // This is the mirror case: two vertices on the non-negative side, and the lone
                    // negative vertex is the start of both crossing edges.
                    var targetPoint = trianglePoints.First(x => x.distance < 0).vertex;
                    var oppositeTrianglePoints = trianglePoints.Where(x => x.distance >= 0).Select(x => x.vertex).ToList();
                    foreach (var oppositeTrianglePoint in oppositeTrianglePoints)
                    {
                        var direction = oppositeTrianglePoint.Subtract(targetPoint).Normalize();
                        var intersectionPoint = GetIntersectionWithLineAndPlane(targetPoint, direction, plane);
                        intersectionPointsBag.Add(intersectionPoint);
                    }
                    meshTrianglesBag.Add(meshTriangle);
                }
            });
            var meshTriangles = meshTrianglesBag.ToList();

            var points = intersectionPointsBag.ToList();

            // Neighbouring triangles share edges and produce the same crossing point twice.
            // Grouping on coordinates rounded to 6 decimals keeps one point from each group.
            points = points.GroupBy(x => new { X = Math.Round(x.X, 6), Y = Math.Round(x.Y, 6), Z = Math.Round(x.Z, 6) })
                .Select(x => x.First())
                .ToList();

            var directionLine = Line.CreateUnbound(plane.Origin, plane.XVec);
            // Sorting by the projection parameter on an unbounded line through the plane origin in
            // the XVec direction puts the points in order along the cut.
            points = points.OrderBy(x => directionLine.Project(x).Parameter).ToList();
            // Each point is snapped horizontally onto that line: it is projected at the line's own
            // height, then given back its original Z. This removes small sideways scatter but
            // keeps the elevation.
            points = points.Select(x => directionLine
                    .Project(x.Flat(directionLine.Origin.Z)).XYZPoint
                    .Flat(x.Z)).ToList();

            // Starts with one empty group. Points are appended to the last group, and a new group
            // is opened at each gap.
            var pointsSets = new List<List<XYZ>> { new List<XYZ>() };

            for (int i = 0; i < points.Count; i++)
            {
                // The last point has no successor to test, so it simply closes the current group.
                if (i.Equals(points.Count - 1))
                {
                    pointsSets.Last().Add(points[i]);
                    continue;
                }
                var normal = points[i + 1].Subtract(points[i]);
                var direction = normal.Normalize();
                // The midpoint of the segment to the next point is tested in plan against the
                // straddling triangles. If no triangle contains it, the segment would cross a hole
                // or run outside the mesh, so the group ends after points[i].
                var middlePoint = points[i].Add(direction * normal.GetLength() / 2);

                if (!meshTriangles.Any(x =>
                        IsPointInsideTriangle(middlePoint, x)))
                {
                    pointsSets.Last().Add(points[i]);
                    pointsSets.Add(new List<XYZ>());
                }
                else
                    pointsSets.Last().Add(points[i]);
            }

            var curveLoops = new List<CurveLoop>();
            foreach (var set in pointsSets)
            {
                var i = 0;

                // This is the same short-segment collapse as in SplitBoundaryEdgesToCurveLoops.
                // The last point is also compared with the first, even though the polyline is not
                // closed.
                while (i < set.Count)
                {
                    var lastPointIndex = i.Equals(set.Count - 1)
                        ? 0
                        : i + 1;
                    var currentCurveLength = set[i].DistanceTo(set[lastPointIndex]);
                    if (currentCurveLength >= GeometrySettings.ShortCurveTolerance)
                        i++;
                    else
                        set.RemoveAt(lastPointIndex);
                }

                var curveLoop = new CurveLoop();
                for (int j = 0; j < set.Count; j++)
                {
                    // Stopping before the last index leaves the polyline open. Unlike the boundary
                    // loops, no closing segment is appended.
                    if (j.Equals(set.Count - 1))
                        break;
                    try
                    {
                        Line line = Line.CreateBound(set[j], set[j + 1]);
                        curveLoop.Append(line);
                    }
                    catch
                    {
                    }
                }
                // Groups that end with fewer than two points produce no line and are dropped.
                if (curveLoop.Any()) curveLoops.Add(curveLoop);
            }

            var result = curveLoops
                 .Where(x => x != null)
                 .Where(x => x.Any()).ToList();
            return result;
        }

        /// <summary>
        /// Cuts a g3 mesh with each plane in parallel and returns one sampled DCurve3 for each cut
        /// span. Each curve is trimmed to vertices lying on the plane's trace in plan, subdivided
        /// at the grid size, turned to share a common direction, and has its end vertices removed.
        /// Any exception in a cut, or in the whole loop, is swallowed, so a failing plane simply
        /// adds no curves.
        /// </summary>
        public static List<DCurve3> SplitMeshByVerticalPlanes(this DMesh3 dMesh, List<Plane3d> cuttingPlanes)
        {
            var cuttingRowsBag = new ConcurrentBag<DCurve3>();
            try
            {
                Parallel.For(0, cuttingPlanes.Count,
                    (j) =>
                    {
                        // A Plane3d satisfies Normal · X = Constant, so Constant × Normal is a
                        // point on the plane. It is the point closest to the origin when Normal
                        // has unit length.
                        var planeOrigin = cuttingPlanes[j].Constant * cuttingPlanes[j].Normal;
                        // Each cut works on its own copy of the mesh, so the parallel cuts never
                        // share or change dMesh.
                        var mpc = new MeshPlaneCut(new DMesh3(dMesh), planeOrigin, cuttingPlanes[j].Normal);
                        try
                        {
                            if (mpc.Cut())
                            {
                                foreach (var curveSpan in mpc.CutSpans)
                                {
                                    var dCurve = curveSpan?.ToCurve();
                                    if (dCurve == null)
                                        continue;
                                    // Second check to remove points if cutting plane located between 2 triangles
                                    // Projection of plane to XY
                                    var planeNormal = cuttingPlanes[j].Normal.Flat(0);
                                    // Crossing the flattened normal with Z gives a horizontal
                                    // direction that lies in the vertical plane. Together with
                                    // planeOrigin it defines the plane's trace line in plan.
                                    planeNormal = planeNormal.Cross(Vector3d.AxisZ);
                                    var axis2d = planeNormal.Normalized.To2d();
                                    var line2d = new Line2d(planeOrigin.To2d(), axis2d);
                                    var curveVertices = new List<Vector3d>();
                                    // Check each point for distance to projection of plane
                                    foreach (var vertex3d in dCurve.Vertices)
                                    {
                                        // Vertices whose squared plan distance from the trace
                                        // exceeds EpsilonTolerance are dropped. This removes
                                        // points that MeshPlaneCut places off the plane when the
                                        // plane runs along the shared edge of two triangles.
                                        var distanceSquared = line2d.DistanceSquared(vertex3d.To2d());
                                        if (distanceSquared <= GeometrySettings.EpsilonTolerance)
                                            curveVertices.Add(vertex3d);
                                    }
                                    curveVertices = curveVertices.DistinctXY(GeometrySettings.RoundValue);
                                    // After deduplication, fewer than two vertices cannot form a
                                    // curve.
                                    if (curveVertices.Count < 2)
                                        continue;
                                    // Create new trimmed DCurve3
                                    dCurve = new DCurve3(curveVertices, false);
                                    // Resamples the trimmed curve at the grid size, so the rows
                                    // line up with the editing grid spacing.
                                    dCurve = dCurve.SubdivideByStep(EditingSettings.GridSettings.GridSize);
                                    if (dCurve != null)
                                        cuttingRowsBag.Add(dCurve);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    });
            }
            catch (Exception e)
            {
            }

            // Sort all curves by direction
            try
            {
                // The reference direction comes from whichever curve the bag returns first, and
                // that order is not defined. If the bag is empty, the null dereference here throws
                // and the catch leaves the result empty.
                var directionFlat = (cuttingRowsBag.FirstOrDefault().Vertices.LastOrDefault() -
                                     cuttingRowsBag.FirstOrDefault().Vertices.FirstOrDefault()).Normalized
                    .Flat(0);
                foreach (var dCurve in cuttingRowsBag)
                {
                    var dCurveFlat = (dCurve.Vertices.LastOrDefault() -
                                      dCurve.Vertices.FirstOrDefault()).Normalized.Flat(0);
                    // A curve is reversed whenever its flattened start-to-end direction differs
                    // from the reference by more than EpsilonTolerance. This turns rows from
                    // opposite cuts so they all run the same way.
                    if (!directionFlat.EpsilonEqual(dCurveFlat, GeometrySettings.EpsilonTolerance))
                        dCurve.Reverse();
                }
            }
            catch (Exception e)
            {
            }

            var result = cuttingRowsBag.ToList();
            // Remove first and last vertices at each curve
            for (int i = 0; i < result.Count; i++)
            {
                // Dropping the first and last vertices removes the points where the cut meets the
                // mesh boundary. Curves left with fewer than two vertices are filtered out next.
                if (result[i].Vertices.Any()) result[i].RemoveVertex(0);
                if (result[i].Vertices.Any()) result[i].RemoveVertex(result[i].Vertices.Count() - 1);
            }
            var dCurves = result.Where(x => x.VertexCount >= 2)
                .ToList();
            return dCurves;
        }

        /// <summary>
        /// Shoelace formula using X and Y only, so Z is ignored. Example: (0,0), (1,0), (0,1) gives
        /// |0·(0−1) + 1·(1−0) + 0·(0−0)| / 2 = 0.5.
        /// </summary>
        public static double CalculateTriangleArea(Vector3d p1, Vector3d p2, Vector3d p3)
        {
            return Math.Abs((p1.x * (p2.y - p3.y) + p2.x * (p3.y - p1.y) + p3.x * (p1.y - p2.y)) / 2.0);
        }

        /// <summary>
        /// Area test in plan: a point inside the triangle splits it into three sub-triangles whose
        /// areas add up to the whole. A point outside makes the sum larger. The 0.001 tolerance is
        /// an absolute area and is not scaled to the triangle size. Example: for the triangle
        /// (0,0), (1,0), (0,1) with area 0.5, the point (1,1) gives sub-areas 0.5 + 0.5 + 0.5 =
        /// 1.5, so the difference is 1 and the result is false.
        /// </summary>
        public static bool IsPointInsideTriangle(Vector3d point, int triangleIndex, DMesh3 dMesh)
        {
            point = point.Flat(0);
            var p1 = dMesh.GetTriVertex(triangleIndex, 0).Flat(0);
            var p2 = dMesh.GetTriVertex(triangleIndex, 1).Flat(0);
            var p3 = dMesh.GetTriVertex(triangleIndex, 2).Flat(0);

            var originalArea = CalculateTriangleArea(p1, p2, p3);
            var subArea1 = CalculateTriangleArea(point, p2, p3);
            var subArea2 = CalculateTriangleArea(p1, point, p3);
            var subArea3 = CalculateTriangleArea(p1, p2, point);

            var area = Math.Abs(originalArea - (subArea1 + subArea2 + subArea3));
            return area < 0.001;
        }
        /// <summary>
        /// Barycentric test in plan. u is the weight along A→C and v the weight along A→B. Points
        /// on an edge count as inside. Example: A(0,0), B(1,0), C(0,1) and point (0.25, 0.25) give
        /// dot00 = 1, dot01 = 0, dot02 = 0.25, dot11 = 1, dot12 = 0.25, invDenom = 1, so u = v =
        /// 0.25, u + v = 0.5, and the point is inside.
        /// </summary>
        private static bool IsPointInsideTriangle(XYZ point, MeshTriangle meshTriangle)
        {
            point = point.Flat();
            XYZ A = meshTriangle.get_Vertex(0).Flat();
            XYZ B = meshTriangle.get_Vertex(1).Flat();
            XYZ C = meshTriangle.get_Vertex(2).Flat();

            var v0 = C.Subtract(A);
            var v1 = B.Subtract(A);
            var v2 = point.Subtract(A);

            var dot00 = v0.DotProduct(v0);
            var dot01 = v0.DotProduct(v1);
            var dot02 = v0.DotProduct(v2);
            var dot11 = v1.DotProduct(v1);
            var dot12 = v1.DotProduct(v2);

            // The determinant is zero when the triangle collapses to a line in plan, as a vertical
            // face does, and the division then gives no meaningful coordinates.
            var invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
            var u = (dot11 * dot02 - dot01 * dot12) * invDenom;
            var v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            var r = u >= 0 && v >= 0 && u + v <= 1;
            return r;
        }

        /// <summary>
        /// g3 overload used for line and plane intersection. It takes the plane point as Normal ×
        /// Constant instead of an explicit origin.
        /// </summary>
        public static Vector3d GetIntersectionWithLineAndPlane(Vector3d point, Vector3d direction, Plane3d plane)
        {
            // Find distance to intersection
            var planeMultiplier = plane.Normal * plane.Constant;
            var v3PlaneIntersection = planeMultiplier;
            v3PlaneIntersection.Subtract(point);
            var distance = v3PlaneIntersection.Dot(plane.Normal) / direction.Dot(plane.Normal);
            // find out point where line intersect the plane
            var intersection = distance * direction;
            intersection.Add(point);
            return intersection;
        }

        /// <summary>
        /// Solves point + t·direction on the plane: t = (origin − point)·normal /
        /// (direction·normal). Example: the plane x = 2 with normal (1,0,0), point (0,0,0) and
        /// direction (1,0,0) gives t = 2 and the result (2,0,0). A direction parallel to the plane
        /// makes the denominator zero.
        /// </summary>
        private static XYZ GetIntersectionWithLineAndPlane(XYZ point, XYZ direction, Plane plane)
        {
            // Find distance to intersection
            var distance = plane.Origin.Subtract(point).DotProduct(plane.Normal) / direction.DotProduct(plane.Normal);
            // find out point where line intersect the plane
            var intersection = distance * direction;
            intersection = intersection.Add(point);
            return intersection;
        }

        // Recover edited topography surface points from saved state
        public static void LoadTopographySurfaceState(ModifyTopographyEntities.TopoElementMT topoElementMT)
        {
            // Does nothing unless the shared surface exists and is still valid in the document.
            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject != true)
                return;
            var scope = new TopographyEditScope(GlobalSettings.Document, "Modify Topography Command");
            // The scope wraps both transactions below, so deleting and re-adding the points is
            // committed as a single topography edit.
            scope.Start(ModifyTopographyEntities.TopoContainer.TopographySurface.Id);
            // Delete current interior points
            var interiorPoints = ModifyTopographyEntities.TopoContainer.TopographySurface
                .GetInteriorPoints()
                .ToList();
            // Only interior points are cleared. Boundary points are left in place, and the saved
            // interior points are then added inside them.
            if (interiorPoints.Any())
            {
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Delete interior points");
                    try
                    {
                        // An exception from DeletePoints is swallowed and the transaction still
                        // commits, so the later add runs whether or not the delete worked.
                        ModifyTopographyEntities.TopoContainer.TopographySurface.DeletePoints(interiorPoints);
                    }
                    catch (Exception e)
                    {
                    }
                    GlobalSettings.Document.Regenerate();
                    transaction.Commit();
                }
            }
            // Add new interior points from saved state
            if (topoElementMT.InteriorPoints.Any())
            {
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Add interior points");
                    try
                    {
                        ModifyTopographyEntities.TopoContainer.TopographySurface.AddPoints(topoElementMT.InteriorPoints);
                    }
                    catch (Exception e)
                    {
                    }

                    transaction.Commit();
                }
            }
            // The scope is committed with EmptyFailuresPreprocessor, while the inner transactions
            // use TopographyFailuresPreprocessor.
            scope.Commit(new EmptyFailuresPreprocessor());
            UpdateTopographyStatistics();
        }

        /// <summary>
        /// Sculpting update. Existing interior points inside SculpturingFlatRegion, and also inside
        /// the grid region when one is set, are deleted. The new points are then added,
        /// region-filtered, with one point per plan position.
        /// </summary>
        public static void AddPoints(List<XYZ> newPoints)
        {
            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject != true)
                return;
            if (!newPoints.Any())
                return;
            // Drops exact repeats at 9 decimals, then plan repeats at 3 decimals, so two points
            // stacked at the same XY do not both reach AddPoints.
            newPoints = newPoints
                .DistinctXYZ(9)
                .DistinctXY(3);
            var scope = new TopographyEditScope(GlobalSettings.Document, "Modify Topography Command");
            scope.Start(ModifyTopographyEntities.TopoContainer.TopographySurface.Id);
            // These are the points being replaced: only interior points inside the flat sculpting
            // polygon are candidates for deletion.
            var dirtyPoints = ModifyTopographyEntities.TopoContainer.TopographySurface
                .GetInteriorPoints()
                .Where(x => PolygonFunctions.PointInPolygon(x, EditingSettings.SculpturingSettings.SculpturingFlatRegion))
                .ToList();
            if (EditingSettings.GridSettings.Region != null)
                dirtyPoints = dirtyPoints
                    .Where(x => !PolygonFunctions
                        .PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                        .Equals(EditingSettings.GridSettings.InvertRegion))
                    .ToList();
            if (dirtyPoints.Any())
            {
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Delete points");
                    try
                    {
                        ModifyTopographyEntities.TopoContainer.TopographySurface.DeletePoints(dirtyPoints);
                    }
                    catch
                    {
                    }
                    GlobalSettings.Document.Regenerate();
                    transaction.Commit();
                }
            }

            if (EditingSettings.GridSettings.Region != null)
                newPoints = newPoints
                    .Where(x => !PolygonFunctions
                        .PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                        .Equals(EditingSettings.GridSettings.InvertRegion))
                    .ToList();
            // When several points round to the same X and Y key, only the one with the highest Z
            // is kept. For example, Z values 5 and 7 at the same key leave only 7.
            newPoints = newPoints
            .GroupBy(x => new { X = x.X.Round(), Y = x.Y.Round() })
            .Select(x => x.OrderByDescending(point => point.Z).First())
            .ToList();            
            if (newPoints.Any())
            {
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Add new points");
                    try
                    {
                        ModifyTopographyEntities.TopoContainer.TopographySurface.AddPoints(newPoints);
                    }
                    catch
                    {
                    }

                    transaction.Commit();
                }
            }
            scope.Commit(new EmptyFailuresPreprocessor());
            UpdateTopographyStatistics();
        }

        /// <summary>
        /// Deletes each current boundary point that has no match in the reference list. The
        /// comparison is done on coordinates rounded to 3 decimals with IsAlmostEqualTo. No points
        /// are added or moved.
        /// </summary>
        public static void ResetBoundaryPoints(List<XYZ> etalonBoundaryPoints)
        {
            etalonBoundaryPoints = etalonBoundaryPoints
                .Select(x => x.Round(3))
                .DistinctXYZ(9)
                .DistinctXY(3);
            
            var currentBoundaryPoints = ModifyTopographyEntities.TopoContainer.TopographySurface
                .GetBoundaryPoints()
                .ToList();
            // Select creates a new list below, so this variable still holds the unrounded points.
            // The rounded and unrounded lists share indices.
            var initialBoundaryPoints = currentBoundaryPoints;
            currentBoundaryPoints = currentBoundaryPoints
                .Select(x => x.Round(3))
                .ToList();
            var excessPoints = new List<XYZ>();
            for (int i = 0; i < currentBoundaryPoints.Count; i++)
            {
                var containsCurrent = etalonBoundaryPoints
                    .Any(x => x.IsAlmostEqualTo(currentBoundaryPoints[i]));
                if (containsCurrent)
                    continue;
                // The unrounded point at the same index is the one collected, so DeletePoints
                // receives the coordinates the surface actually holds.
                excessPoints.Add(initialBoundaryPoints[i]);
            }
            if (excessPoints.Any())
            {
                // The edit scope is opened only when there is something to delete, but the
                // statistics are refreshed either way.
                var scope = new TopographyEditScope(GlobalSettings.Document, "Modify Topography Command");
                scope.Start(ModifyTopographyEntities.TopoContainer.TopographySurface.Id);
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions()
                        .SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Remove excess boundary points");
                    try
                    {
                        ModifyTopographyEntities.TopoContainer.TopographySurface.DeletePoints(excessPoints);
                    }
                    catch (Exception e)
                    {
                    }
                    transaction.Commit();
                }
                scope.Commit(new EmptyFailuresPreprocessor());
            }
            UpdateTopographyStatistics();
        }

        // Replace existing interior points with new list
        public static void ReplaceInteriorPoints(
            TopographySurface topographySurface, List<XYZ> newInteriorPoints, bool deleteOldPoints = true)
        {
            // The validity guard checks the shared container surface, while every edit below uses
            // the topographySurface argument.
            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject != true)
                return;
            if (!newInteriorPoints.Any()) return;
            newInteriorPoints = newInteriorPoints
                .DistinctXYZ(9)
                .DistinctXY(2);
            var interiorPoints = topographySurface
                .GetInteriorPoints()
                .ToList();
            if (EditingSettings.GridSettings.Region != null)
            {
                interiorPoints = interiorPoints
                    .Where(x => !PolygonFunctions
                        .PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                        .Equals(EditingSettings.GridSettings.InvertRegion))
                    .ToList();
                newInteriorPoints = newInteriorPoints
                    .Where(x => !PolygonFunctions
                        .PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                        .Equals(EditingSettings.GridSettings.InvertRegion))
                    .ToList();
            }
            // The scope is started even when both lists are empty after filtering. It then commits
            // with no changes.
            var scope = new TopographyEditScope(GlobalSettings.Document, "Modify Topography Command");
            scope.Start(topographySurface.Id);
            if (interiorPoints.Any() && deleteOldPoints)
            {
                // Delete current interior points
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Remove interior points");
                    try
                    {
                        topographySurface.DeletePoints(interiorPoints);
                    }
                    catch (Exception e)
                    {
                    }

                    transaction.Commit();
                }
            }
            if (newInteriorPoints.Any())
            {
                // Add new interior points from array
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Add interior points");
                    try
                    {
                        topographySurface.AddPoints(newInteriorPoints);
                    }
                    catch (Exception e)
                    {
                    }

                    transaction.Commit();
                }
            }
            scope.Commit(new EmptyFailuresPreprocessor());
            UpdateTopographyStatistics();
        }

        /// <summary>
        /// Changes only elevations. Each new point is matched to an existing boundary point with
        /// the same rounded X and Y, and that point's Z is set to the new value. New points with no
        /// match are ignored, so the boundary never gains or loses points here.
        /// </summary>
        public static void ReplaceBoundaryPoints(TopographySurface topographySurface, List<XYZ> newBoundaryPoints)
        {
            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject != true)
                return;
            if (!newBoundaryPoints.Any())
                return;
            newBoundaryPoints = newBoundaryPoints
                .DistinctXYZ(9)
                .DistinctXY(3);
            var boundaryPoints = topographySurface
                .GetBoundaryPoints()
                .ToList();
            if (EditingSettings.GridSettings.Region != null)
            {
                boundaryPoints = boundaryPoints
                    .Where(x => !PolygonFunctions
                        .PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                        .Equals(EditingSettings.GridSettings.InvertRegion))
                    .ToList();
                newBoundaryPoints = newBoundaryPoints
                    .Where(x => !PolygonFunctions
                        .PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion)
                        .Equals(EditingSettings.GridSettings.InvertRegion))
                    .ToList();
            }
            // Keeps the highest Z for each rounded plan position, so each old boundary point gets
            // at most one target elevation.
            newBoundaryPoints = newBoundaryPoints
                .GroupBy(x => new { X = x.X.Round(), Y = x.Y.Round() })
                .Select(x => x.OrderByDescending(point => point.Z).First())
                .ToList();             
            if (!newBoundaryPoints.Any()) return;
            var scope = new TopographyEditScope(GlobalSettings.Document, "Modify Topography Command");
            scope.Start(topographySurface.Id);
            if (newBoundaryPoints.Any())
            {
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Replace boundary points");
                    foreach (var newBoundaryPoint in newBoundaryPoints)
                    {
                        // When a grid region is set, the matching pool holds only boundary points
                        // inside the filtered region, so boundary points outside it are never
                        // changed.
                        var oldBoundaryPoint = boundaryPoints
                            .FirstOrDefault(x => x.X.Round().Equals(newBoundaryPoint.X.Round()) &&
                                                 x.Y.Round().Equals(newBoundaryPoint.Y.Round()));
                        if (oldBoundaryPoint == null)
                            continue;
                        try
                        {
                            // A failure on one point is swallowed, and the loop goes on to the
                            // remaining points in the same transaction.
                            topographySurface.ChangePointElevation(oldBoundaryPoint, newBoundaryPoint.Z);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    GlobalSettings.Document.Regenerate();
                    transaction.Commit();
                }
            }
            scope.Commit(new EmptyFailuresPreprocessor());
            UpdateTopographyStatistics();
        }

        // Replace interior points of topography with new points
        public static Element FinishInsertPoints(TopographySurface topographySurface, List<XYZ> newPoints)
        {
            // Plan collisions are resolved by keeping the highest Z before the numeric
            // deduplication runs.
            newPoints = newPoints
                .GroupBy(x => new { X = x.X.Round(), Y = x.Y.Round() })
                .Select(x => x.OrderByDescending(point => point.Z).First())
                .ToList();
            newPoints = newPoints
                .DistinctXYZ(9)
                .DistinctXY(3);
            var interiorPoints = topographySurface.GetInteriorPoints().ToList();
            var scope = new TopographyEditScope(GlobalSettings.Document, "Modify Topography Command");
            scope.Start(topographySurface.Id);
            if (interiorPoints.Any())
            {
                // Delete current interior points
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Remove interior points");
                    try
                    {
                        topographySurface.DeletePoints(interiorPoints);
                    }
                    catch (Exception e)
                    {
                    }
                    GlobalSettings.Document.Regenerate();
                    transaction.Commit();
                }
            }
            if (newPoints.Any())
            {
                // Add new interior points from array
                using (var transaction = new Transaction(GlobalSettings.Document))
                {
                    transaction.GetFailureHandlingOptions().SetFailuresPreprocessor(new TopographyFailuresPreprocessor());
                    transaction.Start("Add finish interior points");
                    try
                    {
                        topographySurface.AddPoints(newPoints);
                    }
                    catch (Exception e)
                    {
                    }

                    transaction.Commit();
                }
            }
            scope.Commit(new EmptyFailuresPreprocessor());
            var result = topographySurface as Element;
            return result;
        }

        /// <summary>
        /// Rebuilds the surface as a new TopographySurface from its own mesh vertices and triangle
        /// indices. It then pins the new surface, stores it in the shared container and deletes the
        /// old one, all in one transaction. After commit the topographySurface argument refers to a
        /// deleted element.
        /// </summary>
        public static void MakeNonNative(TopographySurface topographySurface)
        {
            var mesh = topographySurface.GetMesh();
            var triangles = Enumerable.Range(0, mesh.NumTriangles)
                .Select(i => mesh.get_Triangle(i))
                .ToList();
            // Each MeshTriangle gives its three vertex indices into mesh.Vertices. These become
            // the facets that TopographySurface.Create pairs with the same vertex list.
            var pf = triangles.Select(x => new PolymeshFacet((int)x.get_Index(0), (int)x.get_Index(1), (int)x.get_Index(2))).ToList();

            using (var transaction = new Transaction(GlobalSettings.Document))
            {
                transaction.Start("Create nre topography surface");
                var nreSurface = TopographySurface.Create(
                    GlobalSettings.Document,
                    mesh.Vertices,
                    pf);
                nreSurface.Pinned = true;
                // The container is updated before the old element is deleted, so later calls work
                // on the new surface.
                ModifyTopographyEntities.TopoContainer.TopographySurface = nreSurface;
                GlobalSettings.Document.Delete(new List<ElementId>
                {
                    topographySurface.Id
                });
                transaction.Commit();
            }
        }

        /// <summary>
        /// Writes the initial point count and the current point count to the primary window. If
        /// there is no valid surface but a valid Toposolid, the work is handed to
        /// ToposolidFunctions. It does nothing while the command is flagged invalid.
        /// </summary>
        public static void UpdateTopographyStatistics()
        {
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;
            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
            {
                try
                {
                    // The original count comes from the initial saved state rather than from the
                    // element, so it stays fixed across edits.
                    PluginSettings.PrimaryWindow.originalAmountPointsTextBox.Text =
                        StateController
                            .ModifyTopographyStatesController.InitialState.TopoElementMT.Points.Count.ToString();
                    PluginSettings.PrimaryWindow.pointsAfterModificationTextBox.Text =
                        ModifyTopographyEntities.TopoContainer
                            .TopographySurface.GetPoints().Count.ToString();
                }
                catch { }
            }
            else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
            {
                // Toposolids are counted by their own helper, because the TopographySurface point
                // APIs do not apply to them.
                ToposolidFunctions.UpdateToposolidStatistics();
            }
        }
    }
}
