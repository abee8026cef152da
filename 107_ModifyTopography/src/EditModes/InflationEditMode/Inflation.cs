/*
 * Previews an inflation edit on the active topography surface or toposolid. It triangulates the
 * element's current points, cuts that mesh with vertical planes through each group of grid lines,
 * optionally clips the cut curves to a region polygon, and bends each curve into an arc-shaped
 * profile whose height is largest at the middle of the region's main extent. The bent points are
 * merged with the element's boundary points and with the interior points kept outside the region
 * (or inside when inverted), then retriangulated once per grid group, so the second group cuts the
 * mesh already reshaped by the first. Region outlines are first projected onto the original mesh
 * so extra points can be inserted along them. The methods read shared state from TopoContainer and
 * EditingSettings, and ShowPreview is the entry point that calls the others.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.Geometry.Triangulation;
using ModifyTopography.Geometry.Triangulation.Delaunay;
using ModifyTopography.Geometry.ToposolidCreation;
using ModifyTopography.Common.Entities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System.Numerics;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Entities.StateController;

namespace ModifyTopography.EditModes.InflationEditMode
{
    public static class Inflation
    {
        /// <summary>
        /// Builds the preview mesh and applies it to the active topo element.
        /// </summary>
        public static void ShowPreview()
        {
            // Prefers the topography surface while it is still valid; otherwise it casts the
            // toposolid, which may itself be null or invalid, so the write-back branches below
            // check validity again.
            var topoElement = TopoContainer.TopographySurface
                is { IsValidObject: true } ? TopoContainer.TopographySurface : (Element)TopoContainer.Toposolid;

            // Base mesh built from the element's current points; it serves both for projecting
            // region lines and as the first mesh cut by the grid planes.
            var dMesh = MeshFunctions.CreateDMesh(new Delaunator(GetSourceVertices()), topoElement);

            // Projection happens on the original, not-yet-inflated mesh, so the resulting lines
            // follow the existing ground and are used later to insert midpoints.
            List<Line> lines = ProjectRegionOnTopoElement(dMesh);

            // Boundary points are fed into every rebuild so the outline stays fixed, and they are
            // filtered out of the final point set written back as interior points.
            var boundaryVertices = GetBoundaryVertices();
            // Declared outside the loop: it stays empty when no region is set and is otherwise
            // overwritten on each pass.
            List<XYZ> newAdds = new();
            // Horizontal lines are processed first; the vertical pass cuts the mesh rebuilt from
            // the horizontal result.
            var gridLineGroups = new List<List<Line>>
            {
                EditingSettings.GridSettings.HorizontalLines,
                EditingSettings.GridSettings.VerticalLines,
            };

            foreach (var gridLines in gridLineGroups)
            {
                // Each plane contains its grid line and the Z axis because the normal is direction
                // × Z; for a line along X, (1,0,0) × (0,0,1) = (0,-1,0), a plane of constant Y
                // through the line's start.
                var gridPlanes = gridLines.Select(x =>
                    new Plane3d(
                        MeshFunctions.ToVector3d(x.Direction.CrossProduct(XYZ.BasisZ)),
                        MeshFunctions.ToVector3d(x.GetEndPoint(0))
                    )).ToList();

                // The split curves are handled below as ordered section polylines that carry the
                // mesh elevations along each plane.
                var splitCurves = dMesh.SplitMeshByVerticalPlanes(gridPlanes);


                var regionPolygon = new List<Vector3d>();
                // Only the first loop of the region supplies the clipping polygon and bounds,
                // built from each edge's start point; the point-in-polygon tests below use the
                // whole Region.
                if (EditingSettings.GridSettings.Region != null && EditingSettings.GridSettings.Region.Any())
                {
                    regionPolygon = EditingSettings.GridSettings.Region.First()
                        .Select(x => MeshFunctions.ToVector3d(x.GetEndPoint(0)))
                        .ToList();
                    splitCurves = ClipGridByPolygon(splitCurves, regionPolygon);
                }

                // When no region exists regionPolygon is empty and SwellingMesh derives its bounds
                // from the section curve centers instead.
                var swellMeshPoints = SwellingMesh(
                            splitCurves,
                            regionPolygon,
                            inflationDegree: EditingSettings.InflationSettings.InflationDegree,
                            gridSize: EditingSettings.GridSettings.GridSize);


                var addedPoints = swellMeshPoints.Select(x => MeshFunctions.ToXYZ(x)).ToList();

                // Unlike the clipping check, this test only requires Region to be non-null, so an
                // empty region list still enters the filtering.
                if (EditingSettings.GridSettings.Region != null)
                {
                    var interiorSourcePoints = GetInteriorVertices();
                    // A point survives when its inside test equals InvertRegion: with InvertRegion
                    // false only interior points outside the region are kept, because the inflated
                    // points replace the inside.
                    newAdds = interiorSourcePoints
                        .Where(x => PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.Region)
                        .Equals(EditingSettings.GridSettings.InvertRegion)).ToList();

                    // The inflated points are filtered with the opposite test, so they fill
                    // exactly the part of the area from which source points were removed.
                    addedPoints = addedPoints
                        .Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.Region)
                        .Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
                }

                var outPoints = new List<XYZ>();
                outPoints.AddRange(boundaryVertices);
                outPoints.AddRange(addedPoints);
                outPoints.AddRange(newAdds);
                // First drops points equal to 9 decimals in all coordinates, then collapses points
                // sharing XY to 2 decimals, since a 2D triangulation cannot hold two elevations at
                // one XY location.
                outPoints = outPoints.DistinctXYZ(9).DistinctXY(2);

                // Replacing dMesh makes the next grid group cut the surface produced by this one.
                dMesh = MeshFunctions.CreateDMesh(new Delaunator(outPoints), topoElement);
            }


            // Points along the projected region lines are merged into the final mesh; if nothing
            // is inserted or insertion throws, the mesh is returned unchanged.
            dMesh = InsertMidPoints(topoElement, dMesh, lines);

            // Keeps mesh vertices whose XY lies at least 0.01 from every boundary vertex; this
            // check is linear in the boundary count for each vertex. The rest become the interior
            // point set.
            var addedAdjustedSourcePoints = dMesh.VertexIndices()
                .Select(x => MeshFunctions.ToXYZ(dMesh.GetVertex(x)))
                .Where(x => !boundaryVertices
                    .Any(boundaryVertex => boundaryVertex.Flat(0)
                    .DistanceTo(x.Flat(0)) < 0.01))
                .DistinctXYZ(9)
                .DistinctXY(2);

            // With no interior points left the element is not modified at all.
            if (!addedAdjustedSourcePoints.Any())
                return;

            if(TopoContainer.TopographySurface is { IsValidObject: true })
            {

                // Editable point sets go through the native replacement; other surfaces use the
                // non-native routine.
                if (TopoContainer.TopographySurface.ArePointsEditable)
                    TopographyFunctions.ReplaceInteriorPoints(TopoContainer.TopographySurface, addedAdjustedSourcePoints, true);
                else
                    NonNativeTopographyFunctions.ReplaceInteriorPoints(TopoContainer.TopographySurface, addedAdjustedSourcePoints);

                // After the interior replacement the boundary is reset from the active state's
                // stored boundary points; any exception there is swallowed so the preview still
                // finishes.
                if (TopoContainer.TopographySurface is { IsValidObject: true })
                {
                    try
                    {
                        TopographyFunctions.ResetBoundaryPoints(ModifyTopographyStatesController.ActiveState.TopoElementMT.BoundaryPoints);
                    }
                    catch { }
                }
            }
            else if (TopoContainer.Toposolid is { IsValidObject: true })
            {
                // The toposolid is rebuilt from the interior points alone; its boundary is not
                // passed here.
                ToposolidRebuilder.RebuildingToposolid(addedAdjustedSourcePoints, new List<XYZ>(), null, false);

                try
                {
                    // Midpoints are computed against the rebuilt toposolid through the
                    // element-only overload and inserted afterwards; failures leave the rebuilt
                    // solid as it is.
                    List<XYZ> newMidPoints = InsertMidPoints(TopoContainer.Toposolid, lines);
                    if (newMidPoints.Any() && TopoContainer.Toposolid != null)
                        ToposolidRebuilder.InsertPoints(TopoContainer.Toposolid, newMidPoints);
                }
                catch { }
            }
        }

        /// <summary>
        /// Clips each grid polyline to the polygon interior and returns only the intersecting subcurves.
        /// </summary>
        /// <param name="gridLines">
        /// List of grid polylines. These are the curves produced by a planar mesh cut (ordered along grid direction).
        /// </param>
        /// <param name="polygonPoints">
        /// Vertices of the clipping polygon (assumes closed ring; if not closed the last point is connected to the first).
        /// </param>
        /// <returns>
        /// Subcurves that lie between pairs of polygon edge intersections.
        /// Each subcurve includes both the points on the polyline and the elevation values (z).
        /// </returns>
        public static List<DCurve3> ClipGridByPolygon(
            IList<DCurve3> gridLines,
            IList<Vector3d> polygonPoints)
        {
            // Clips by the even–odd rule on the straight chord from each polyline's first to last
            // vertex, keeping the original vertices that fall between each pair of entry and exit
            // hits.
            var result = new List<DCurve3>();

            //-------------------------------------------------
            // 1. BUILD CLOSED POLYGON SEGMENT LIST
            //-------------------------------------------------
            var polySegments = new List<Segment2d>();
            // The modulo closes the ring: with four points, index 3 connects back to index 0. An
            // already closed ring just adds a zero-length edge.
            for (int i = 0; i < polygonPoints.Count; i++)
            {
                var p0 = new Vector2d(polygonPoints[i].x, polygonPoints[i].y);
                var p1 = new Vector2d(
                    polygonPoints[(i + 1) % polygonPoints.Count].x,
                    polygonPoints[(i + 1) % polygonPoints.Count].y
                );
                polySegments.Add(new Segment2d(p0, p1));
            }

            //-------------------------------------------------
            // 2. PROCESS EACH GRID LINE
            //-------------------------------------------------
            foreach (var gridLine in gridLines)
            {
                var gridVerts = gridLine.Vertices.ToList();
                // At least two vertices are needed to define the chord direction.
                if (gridVerts.Count < 2) continue;

                // Convert underlying points to Vector2d for segmentation
                var pts2d = new List<Vector2d>();
                foreach (var v in gridLine.Vertices)
                    pts2d.Add(new Vector2d(v.x, v.y));

                // Compute baseline line across XY
                var start2d = new Vector2d(pts2d.First().x, pts2d.First().y);
                var end2d = new Vector2d(pts2d.Last().x, pts2d.Last().y);
                // When the first and last vertices coincide the normalized vector is (near) zero,
                // and the check below skips that line.
                var direction = (end2d - start2d).Normalized;

                if (direction.Length < 1e-3)
                {
                    continue;
                }

                // An infinite line along the chord; hits beyond the chord's ends are rejected by
                // the t range test below.
                var baseline = new Line2d(start2d, direction);

                //---------------------------------------------
                // 3. FIND ALL INTERSECTIONS WITH POLYGON EDGES
                //---------------------------------------------
                var intersections = new List<(Vector2d, double)>();

                foreach (var seg in polySegments)
                {
                    // Intersects the infinite baseline with one finite polygon edge; parallel or
                    // missed edges yield nothing.
                    var intr = new IntrLine2Segment2(baseline, seg);
                    if (intr.Find())
                    {
                        var pt = intr.Point;

                        // Compute t parameter along the baseline line (must lie within the grid line length)
                        double t = (pt - start2d).Dot(direction);
                        // t is the signed distance of the hit from start2d along the chord; hits
                        // with t between -0.001 and chord length + 0.001 are kept.
                        double segLength = start2d.Distance(end2d);

                        if (t >= -1e-3 && t <= segLength + 1e-3)
                        {
                            intersections.Add((pt, t));
                        }
                    }
                }

                //-------------------------------------------------
                // 4. SORT AND REMOVE DUPLICATE/NEAR-DUPLICATE HITS
                //-------------------------------------------------
                intersections = intersections
                    .GroupBy(p => (Math.Round(p.Item1.x, 4), Math.Round(p.Item1.y, 4)))
                    .Select(g => g.First())
                    .OrderBy(p => p.Item2)
                    .ToList();

                //-------------------------------------------------
                // 5. GENERATE CLIPPED SUBCURVES USING INTERSECTIONS
                //-------------------------------------------------
                for (int i = 0; i < intersections.Count - 1; i += 2)
                {
                    // Consecutive sorted hits are taken as entry/exit pairs: hits at t = 2, 5, 8,
                    // 11 give spans 2–5 and 8–11. An odd final hit has no partner and is ignored.
                    var p0 = intersections[i];
                    var p1 = intersections[i + 1];      // The pair of intersections defines the clipped segment

                    var subVerts = new List<Vector3d>();
                    // Clip endpoints lie between polyline vertices, so their elevation is
                    // interpolated from the surrounding segment.
                    subVerts.Add(InterpolateZ(gridVerts, p0.Item1, p0.Item2, start2d, direction));

                    // Add grid vertices that fall between intersections
                    foreach (var v in gridVerts)
                    {
                        var pt = new Vector2d(v.x, v.y);
                        double t = (pt - start2d).Dot(direction);
                        // The 0.001 margin keeps vertices that coincide with an endpoint from
                        // being added twice.
                        if (t > p0.Item2 + 1e-3 && t < p1.Item2 - 1e-3)
                        {
                            subVerts.Add(v);
                        }
                    }

                    subVerts.Add(InterpolateZ(gridVerts, p1.Item1, p1.Item2, start2d, direction));

                    if (subVerts.Count < 2) continue;

                    // Built as an open curve from the collected vertices.
                    var subCurve = new DCurve3(subVerts, false, false);
                    result.Add(subCurve);
                }
            }

            return result;
        }

        /// <summary>
        /// Walks the polyline segments in order and uses the first whose projected t range contains
        /// tTarget (with 0.001 tolerance). Example: t0 = 2, t1 = 6, z from 10 to 14, tTarget = 3
        /// gives factor 0.25 and z = 11. Taking |tTarget − t0| over the range also works when t0
        /// &gt; t1.
        /// </summary>
        private static Vector3d InterpolateZ(List<Vector3d> vertices, Vector2d pt2d, double tTarget, Vector2d start2d, Vector2d direction)
        {
            // Find segment containing tTarget
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                var v0 = vertices[i];
                var v1 = vertices[i + 1];
                var p0_2d = new Vector2d(v0.x, v0.y);
                var p1_2d = new Vector2d(v1.x, v1.y);

                double t0 = (p0_2d - start2d).Dot(direction);
                double t1 = (p1_2d - start2d).Dot(direction);

                double tMin = Math.Min(t0, t1);
                double tMax = Math.Max(t0, t1);

                if (tTarget >= tMin - 1e-3 && tTarget <= tMax + 1e-3)
                {
                    // Linear Interpolation of Z
                    double segLength = tMax - tMin;
                    // A segment with no extent along the chord cannot be interpolated, so it takes
                    // the elevation of its first vertex.
                    if (segLength < 1e-6) return new Vector3d(pt2d.x, pt2d.y, v0.z);

                    double factor = Math.Abs(tTarget - t0) / segLength;
                    double zInterp = v0.z + (v1.z - v0.z) * factor;

                    return new Vector3d(pt2d.x, pt2d.y, zInterp);
                }
            }

            // Fallback: use the elevation of the first vertex
            return new Vector3d(pt2d.x, pt2d.y, vertices.First().z);
        }

        /// <summary>
        /// Drops each tessellated region line onto the mesh by casting two vertical rays downward
        /// from ExtremeElevation through its endpoints. A line is kept only when both rays hit and
        /// the hit points are at least ShortCurveTolerance apart. An exception stops the loop but
        /// keeps the lines already built.
        /// </summary>
        private static List<Line> ProjectRegionOnTopoElement(DMesh3 dMesh)
        {
            if (EditingSettings.GridSettings.Region == null)
                return new List<Line>();

            var newLines = new List<Line>();

            try
            {
                // AABB tree over the mesh triangles, used for the nearest-hit ray queries.
                var regionSegments = new DMeshAABBTree3(dMesh, autoBuild: true);

                var regionLines = EditingSettings.GridSettings.Region
                    .SelectMany(x => x.TessellateOnLines()).ToList();

                foreach (var regionLine in regionLines)
                {
                    // 2. Iterate over all the points
                    var intersection = new List<XYZ>();

                    // Index 0 and 1 are the two endpoints of the region line.
                    for (int i = 0; i < 2; i++)
                    {
                        // 2.1. Create a ray from the region line going down.
                        var ray3D = new Ray3d(
                            MeshFunctions.ToVector3d(regionLine.GetEndPoint(i).Flat(EditingSettings.GridSettings.ExtremeElevation)),
                            new Vector3d(0, 0, -1),
                            false) ;

                        // 2.2. Intersect current ray with the mesh
                        var triangleIndex = regionSegments.FindNearestHitTriangle(ray3D);
                        // -1 means the ray missed the mesh, so that endpoint adds no point and the
                        // line is rejected below.
                        if (triangleIndex.Equals(-1)) continue;
                        // The ray parameter is the distance along the ray to the triangle hit, and
                        // PointAt turns it into the 3D point.
                        var intrRay3Tri = MeshQueries.TriangleIntersection(dMesh, triangleIndex, ray3D);

                        intersection.Add(MeshFunctions.ToXYZ(ray3D.PointAt(intrRay3Tri.RayParameter)));
                    }

                    if (intersection.Count.Equals(2) && intersection[0]
                        .DistanceTo(intersection[1]) >= GeometrySettings.ShortCurveTolerance)
                    {
                        try { newLines.Add(Line.CreateBound(intersection[0], intersection[1])); }
                        catch { }
                    }
                }
            }
            catch { }
            return newLines;
        }

        /// <summary>
        /// Merges the points inserted along the projected lines into the current vertices and
        /// retriangulates the whole set. Any failure returns the mesh that was passed in.
        /// </summary>
        private static DMesh3 InsertMidPoints(
            Element sourceElement, DMesh3 dMesh, List<Line> projectedLines)
        {
            if (!projectedLines.Any()) return dMesh;
            try
            {
                var midPoints = new InsertMidPoints(sourceElement, dMesh).Insert(projectedLines);
                if (!midPoints.Any()) return dMesh;
                var sourcePoints = dMesh.VertexIndices().Select(x => MeshFunctions.ToXYZ(dMesh.GetVertex(x))).ToList();
                sourcePoints.AddRange(midPoints);
                // Exact duplicates are removed at 9 decimals, and a second pass merges points
                // equal to 3 decimals in XYZ.
                sourcePoints = sourcePoints.DistinctXYZ(9).DistinctXYZ(3);
                dMesh = MeshFunctions.CreateDMesh(new Delaunator(sourcePoints), sourceElement);
                return dMesh;
            }
            catch { }
            return dMesh;
        }

        /// <summary>
        /// Returns only the new midpoints, deduplicated in XYZ and then in XY at 3 decimals, or an
        /// empty list on no input or on failure.
        /// </summary>
        private static List<XYZ> InsertMidPoints(Element topoElement, List<Line> projectedLines)
        {
            if (!projectedLines.Any())
                return new List<XYZ>();
            try
            {
                var midPoints = new InsertMidPoints(topoElement).Insert(projectedLines);
                if (!midPoints.Any()) return new List<XYZ>();
                var newAddedPoints = midPoints.DistinctXYZ(9).DistinctXY(3);
                return newAddedPoints;
            }
            catch { }
            return new List<XYZ>();
        }

        private static List<XYZ> GetSourceVertices()
        {
            if (TopoContainer.TopographySurface is { IsValidObject: true })
                return TopoContainer.TopographySurface.GetPoints().ToList();
            else if (TopoContainer.Toposolid is { IsValidObject: true })
            {
                List<XYZ> vertices = new List<XYZ>();
                // For a toposolid the source points come from tessellating every edge loop of
                // every top face.
                var topFaces = HostObjectUtils.GetTopFaces((HostObject)TopoContainer.Toposolid)
                    .Select(x => TopoContainer.Toposolid.GetGeometryObjectFromReference(x) as Face).ToList();
                foreach (var topFace in topFaces)
                {
                    foreach (var curveLoop in topFace.GetEdgesAsCurveLoops())
                        vertices.AddRange(curveLoop.SelectMany(x => x.Tessellate()).ToList());
                }
                // Adjacent curves share endpoints, so duplicates equal to 9 decimals are dropped.
                vertices = vertices.DistinctXYZ(9);
                return vertices;
            }
            return new List<XYZ>();
        }

        public static List<XYZ> GetBoundaryVertices()
        {
            if (TopoContainer.TopographySurface is { IsValidObject: true })
                return TopoContainer.TopographySurface.GetBoundaryPoints().ToList();
            else if (TopoContainer.Toposolid is { IsValidObject: true })
            {
                // Corner and Edge slab vertices make up the boundary. The interior query below
                // takes the Interior type from the same editor.
                var slabShapeEditor = ((Toposolid)TopoContainer.Toposolid).GetSlabShapeEditor();
                if (slabShapeEditor == null) return new List<XYZ>();
                return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>()
                    .Where(x => x.VertexType.Equals(SlabShapeVertexType.Corner) ||
                    x.VertexType.Equals(SlabShapeVertexType.Edge)).Select(x => x.Position).ToList();
            }
            else return new List<XYZ>();
        }

        private static List<XYZ> GetInteriorVertices()
        {
            if (TopoContainer.TopographySurface is { IsValidObject: true })
                return TopoContainer.TopographySurface.GetInteriorPoints().ToList();
            else if (TopoContainer.Toposolid is { IsValidObject: true })
            {
                var slabShapeEditor = ((Toposolid)TopoContainer.Toposolid).GetSlabShapeEditor();
                if (slabShapeEditor == null) return new List<XYZ>();
                return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>()
                    .Where(x => x.VertexType.Equals(SlabShapeVertexType.Interior))
                    .Select(x => x.Position).ToList();
            }
            else return new List<XYZ>();
        }

        /// <summary>
        /// Generates a smooth inflated surface (dome effect) along polyline cross-sections.
        /// The inflation is applied relative to the overall dimensions of the associated polygon.
        /// </summary>
        /// <param name="sectionPolylines">
        /// List of cross-section polylines, each representing a horizontal (or X-axis) line.
        /// </param>
        /// <param name="polygonBoundary">
        /// Optional polygon that defines the region's XY bounds used to compute normalized tVal.
        /// </param>
        /// <param name="inflationDegree">
        /// Controls the sharpness of the inflation.
        /// </param>
        public static HashSet<Vector3d> SwellingMesh(
            IList<DCurve3> sectionPolylines, IList<Vector3d> polygonBoundary, double inflationDegree, double gridSize)
        {
            if (sectionPolylines == null || !sectionPolylines.Any())
                return new HashSet<Vector3d>();

            // The degree is scaled by 1.8 before conversion, so an InflationDegree of 25 becomes
            // 45°, or π/4 rad. InflationFactor then scales the result, and its sign later decides
            // whether the arc bulges up or down.
            double inflationAngleComponent = Extensions.Extensions.ToRadians(inflationDegree * 1.8);
            double inflationAngle = inflationAngleComponent * GeometrySettings.InflationFactor;

            // A concurrent bag because the sections are processed in parallel and add points from
            // several threads.
            var newPoints = new ConcurrentBag<Vector3d>();

            //----------------------------------------
            // STEP 1: COMPUTE POLYGON BOUNDS
            //----------------------------------------
            double minX, maxX, minY, maxY;
            if (polygonBoundary != null && polygonBoundary.Any())
            {
                minX = polygonBoundary.Min(v => v.x);
                maxX = polygonBoundary.Max(v => v.x);
                minY = polygonBoundary.Min(v => v.y);
                maxY = polygonBoundary.Max(v => v.y);
            }
            else
            {
                var centers = sectionPolylines.Select(p => (p.Vertices.First() + p.Vertices.Last()) / 2.0).ToList();
                minX = centers.Min(c => c.x);
                maxX = centers.Max(c => c.x);
                minY = centers.Min(c => c.y);
                maxY = centers.Max(c => c.y);
            }

            double rangeX = maxX - minX;
            double rangeY = maxY - minY;
            // The larger extent becomes the main axis, and each section's position along it
            // controls its share of the inflation.
            bool isVariationAlongY = rangeY > rangeX;
            double mainRange = isVariationAlongY ? rangeY : rangeX;
            double mainMin = isVariationAlongY ? minY : minX;

            //----------------------------------------
            // STEP 3: PROCESS EACH POLYLINE
            //----------------------------------------
            Parallel.For(0, sectionPolylines.Count, (i) =>
            {
                try
                {
                    var startVertex = sectionPolylines[i].Vertices.First();
                    var endVertex = sectionPolylines[i].Vertices.Last();

                    var centerVertex = (startVertex + endVertex) / 2;

                    double center = isVariationAlongY ? centerVertex.y : centerVertex.x;

                    // Example: mainMin 0, mainRange 100, center 25 gives normalizedPos 0.25, dist
                    // −0.5 and weight 0.75^0.25 ≈ 0.93. A center at 50 gets weight 1 and one at 0
                    // or 100 gets 0, so the region edges stay flat.
                    double normalizedPos = mainRange > 0 ? (center - mainMin) / mainRange : 0.5;
                    double dist = 2 * normalizedPos - 1;
                    double exponent = 0.25;
                    double weight = Math.Pow(Math.Max(0, 1 - dist * dist), exponent);
                    double inflationAngleLocal = inflationAngle * weight;

                    double TOLERANCE = 1e-5;
                    // A negligible angle leaves the section unchanged, so its finite vertices are
                    // passed through as they are.
                    if (Math.Abs(inflationAngleLocal) < TOLERANCE)
                    {
                        foreach (var vertex in sectionPolylines[i].Vertices)
                            if (vertex.IsFinite) newPoints.Add(vertex);
                        return;
                    }

                    // The first cross product gives a horizontal normal to the chord, and the
                    // second turns it into the upward direction in the chord's vertical plane. For
                    // a chord along X this gives (0,-1,0) and then (0,0,1).
                    var baseLine = (endVertex - startVertex).Normalized;

                    // 1) Horizontal direction perpendicular to the base line
                    var perp = baseLine.Cross(Vector3d.AxisZ).Normalized;

                    // 2) Vertical direction perpendicular to the base line
                    perp = perp.Cross(baseLine).Normalized;

                    // 3) Flip based on sign
                    if (inflationAngle < 0)
                        perp = -perp;

                    // Holds half the chord, so midPoint is the chord's middle and the peak rises
                    // by half-chord × tan(angle). A half chord of 10 at 45° gives a height of 10.
                    var chordLength = endVertex.Distance(startVertex) / 2;
                    var midPoint = startVertex + baseLine * chordLength;
                    var arcHeight = chordLength * Math.Tan(Math.Abs(inflationAngleLocal));
                    var arcPeak = midPoint + perp * arcHeight;

                    var d1 = startVertex.Distance(arcPeak);
                    var d2 = arcPeak.Distance(endVertex);
                    var d3 = arcPeak.Distance(midPoint);

                    // r is d1·d2/d3, and arcCenter is placed that far back from the peak along
                    // perp.
                    var r = (d1 * d2) / d3;

                    var arcCenter = arcPeak - perp * r;

                    // The section's vertical plane is turned about Z at startVertex by its angle
                    // to the Y axis, so afterwards x and z can serve as 2D coordinates.
                    var plane = new Plane3d(startVertex, endVertex, startVertex + Vector3d.AxisZ);
                    var up = new Plane3d(Vector3d.AxisY, startVertex);

                    double angle = plane.Normal.AngleBetween(up.Normal);
                    var matrix = Matrix4x4.CreateRotationZ((float)angle, startVertex.ToVector3());

                    var rotated = new List<Vector3d> { arcCenter, startVertex, endVertex }
                        .Select(v => Vector3.Transform(v.ToVector3(), matrix).ToVector3d())
                        .ToList();

                    var rotatedCurve = rotated.Select(v => new Vector2d(v.x, v.z)).ToList();
                    // The order of start and end passed to the arc depends on the sign of
                    // inflationAngle.
                    var rentaVex = inflationAngle > 0 ? rotatedCurve[1] : rotatedCurve[2];
                    var arcEnd = inflationAngle > 0 ? rotatedCurve[2] : rotatedCurve[1];
                    var rotatedArc = new Arc2d(rotatedCurve[0], rentaVex, arcEnd);

                    var countourVertices = sectionPolylines[i].Vertices
                        .Select(v => Vector3.Transform(v.ToVector3(), matrix).ToVector3d()).ToList();
                    var controlPoints = countourVertices
                        .Select(v => new Vector2d(v.x, v.z))
                        .DistinctXY( GeometrySettings.RoundValue);

                    // After rotation the section keeps a single y, so the first vertex's y is
                    // reused for every generated point.
                    var ratio = countourVertices.FirstOrDefault().y;

                    var arcPoints = new List<Vector3d>();

                    // Try fit spline first
                    if (controlPoints.Count >= 3)
                    {
                        try
                        {
                            int degree = Math.Min(3, controlPoints.Count - 1);
                            var weights = controlPoints.Select(x => 1.0).ToArray();
                            var spline = new NURBSCurve2(
                                controlPoints.Count,
                                controlPoints.ToArray(),
                                weights,
                                degree,
                                false,
                                true);
                            if (spline != null && rotatedArc != null)
                            {
                                // The spline through the existing profile is offset by the arc's
                                // height, then sampled at grid spacing and lifted back to 3D at y
                                // = ratio.
                                spline = TransformCurveByArc(spline, rotatedArc, gridSize);
                                if (spline != null)
                                    arcPoints = spline.Divide(gridSize).Select(v => new Vector3d(v.x, ratio, v.y)).ToList();
                            }
                        }
                        catch (Exception)
                        {
                            // ignore and fallback to original arc
                        }
                    }

                    // Fallback to original arc if nothing else
                    if (!arcPoints.Any() && rotatedArc != null)
                    {
                        try
                        {
                            arcPoints = rotatedArc.Divide(gridSize).Select(v => new Vector3d(v.x, ratio, v.y)).ToList();
                        }
                        catch
                        {
                            return;
                        }
                    }

                    if (!arcPoints.Any()) return;

                    // === Step 4: Rotate back ===
                    bool success = System.Numerics.Matrix4x4.Invert(matrix, out var inverseMatrix);
                    if (!success) return;

                    arcPoints = arcPoints.Select(
                        v => Vector3.Transform(v.ToVector3(), inverseMatrix).ToVector3d()).ToList();

                    for (int j = 0; j < arcPoints.Count; j++)
                        if (arcPoints[j].IsFinite) newPoints.Add(arcPoints[j]);
                }
                catch (Exception)
                {
                    // Ignore faulty polylines
                }
            });
            // The HashSet removes exact duplicates from sections sharing endpoints; the order of
            // the points carries no meaning.
            return new HashSet<Vector3d>(newPoints);
        }

        /// <summary>
        /// Adds the arc's height profile onto the spline. Each spline sample is pushed along the
        /// arc's mid-radius direction cd by the distance, measured along cd, between the line
        /// through the spline's start parallel to the arc chord and the tessellated arc. The
        /// spline's start and end are pinned, and a new spline is fitted through the result.
        /// </summary>
        private static NURBSCurve2 TransformCurveByArc(NURBSCurve2 spline, Arc2d arc, double step)
        {
            if (arc == null || spline == null) return null;

            try
            {
                Vector2d ab = (arc.P1 - arc.P0).Normalized;
                Line2d lineN = new Line2d(spline.SampleT(0), ab);
                Vector2d cd = (arc.SampleT(0.5) - arc.Center).Normalized;

                var divided = new List<Vector2d>();
                // The arc is sampled at TessellateFactor steps in t and joined into segments,
                // which serve as intersection targets.
                for (double t = 0; t <= 1; t += GeometrySettings.TessellateFactor)
                    divided.Add(arc.SampleT(t));

                var source = new List<Segment2d>();
                for (int i = 0; i < divided.Count - 1; i++)
                    source.Add(new Segment2d(divided[i], divided[i + 1]));

                // Samples at half the grid step, so the refitted spline has more detail than the
                // final division.
                var splinePoints = spline.Divide(step / 2);
                var intersections = new List<(Vector2d orig, Vector2d hit)>();

                foreach (var pt in splinePoints)
                {
                    var ray = new Line2d(pt, cd);
                    bool found = false;
                    foreach (var seg in source)
                    {
                        var intr = new IntrLine2Segment2(ray, seg);
                        if (intr.Find())
                        {
                            var hitPt = intr.Point;
                            intersections.Add((pt, hitPt));
                            found = true;
                            break;
                        }
                    }
                    // When no arc segment is crossed the sample is paired with itself, and its
                    // offset is then its distance from lineN.
                    if (!found)
                        intersections.Add((pt, pt)); // fallback same point
                }

                var newPoints = new List<Vector2d>();
                newPoints.Add(spline.SampleT(0));
                foreach (var (orig, hit) in intersections)
                {
                    var ray = new Line2d(orig, cd);
                    var ipt = lineN.IntersectionPoint(ref ray); // ipt intersection point
                    double dist = ipt.Distance(hit);           // distance from intersection to source

                    var rPt = orig + cd * dist; // distance on other vec
                    newPoints.Add(rPt);
                }
                newPoints.Add(spline.SampleT(1));

                newPoints = newPoints.DistinctXY(GeometrySettings.RoundValue).ToList();
                // Fewer than three distinct points cannot be refitted, and null makes the caller
                // fall back to the plain arc.
                if (newPoints.Count < 3) return null;
                try
                {
                    int degree = Math.Min(3, newPoints.Count - 1);
                    var weights = newPoints.Select(x => 1.0).ToArray();
                    var spl = new NURBSCurve2(
                        newPoints.Count,
                        newPoints.ToArray(),
                        weights,
                        degree,
                        false,
                        true);
                    return spl;
                }
                catch (Exception) { }
            }
            catch (Exception) { }
            return null;
        }
    }
}
