/*
 * Builds a Revit terrain element from an alignment's reference-surface points and contour loops.
 * CreateToposolid(doc, o) collects the points and opens a transaction group. CreateTopo then tries
 * up to three topography-surface builders in turn: a region cut from a vertex-only mesh or a
 * subregion-derived mesh, a Delaunay triangulation of the contours with heights taken from the
 * points, and a mesh of a temporary surface with contour-covered triangles removed. On version
 * 2024 or later, the user picks a level and type and the surface is turned into a toposolid,
 * rebuilt from the contours when the sketch's profile count differs. Several helpers start their
 * own Transaction only when the document is not already modifiable. Exceptions are swallowed
 * throughout, so failure surfaces as a null or false result.
 */
using DirectShapeGeometry = AlignmentCreator.GeometryConverter; // 068's GeometryConverter (the tool's static geometry conversions), the same class
using Shape = PolylineBuilder; // 068's PolylineBuilder (outline, holes, breaklines, markers), the same shape
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Storages;
using g3;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

static class ToposolidBuilder
{
    /// <summary>
    /// Entry point; o is handed to EnvAlignment as is, and every outcome, including failure, is
    /// silent apart from the options dialog and the possible warning dialog.
    /// </summary>
    public static void CreateToposolid(Document doc, object o)
    {
        try
        {
            // The failure handler is attached for the whole call and detached in the finally
            // block, so it never stays subscribed after an early return or a swallowed exception.
            doc.Application.FailuresProcessing += AlignmentCreator.FailureEventHandlers.OnFailuresProcessing;

            var ta = new EnvAlignment(o);
            ta.RebuildCrossSectionGeometry(false);
            List<XYZ> points = GetAlignmentPoints(ta);
            // Fewer than three points cannot form a surface; this return happens before the group
            // starts, so there is nothing to roll back.
            if (points.Count < 3) return;
            var contours = AlignmentStorage.GetReferenceSurfaceContours(doc, ta);
            using TransactionGroup trGr = new TransactionGroup(doc);
            // Transactions started by the helpers while the group is open belong to it, so rolling
            // the group back undoes the temporary and final surfaces together, and Assimilate
            // merges them into one undo step.
            trGr.Start(AlignmentCreator.Localizer.GetLocalizedText("Create toposolid"));
            // The result is not checked here; before 2024 the surface is the final product, while
            // from 2024 a null surface makes the conversion below return false after the dialog
            // has been shown.
            var topo = CreateTopo(doc, ta, points, contours);


            if (AlignmentSetup.RevitVersionNumber >= 2024)
            {
                var optionsDialog = new ToposolidOptionsWindow(doc);
                optionsDialog.ShowDialog();
                Level level = null;
                ElementType type = null;
                // Cancelling the dialog rolls back the whole group, removing the surface that was
                // already created.
                if (optionsDialog.IsOk)
                {
                    // A failing getter leaves level or type null, which the validity check below
                    // treats as a cancel.
                    try
                    {
                        level = optionsDialog.GetSelectedLevel();
                        type = optionsDialog.GetSelectedToposolidType();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
                else
                {
                    trGr.RollBack();
                    return;
                }


                // Comparing with != true treats a null reference and a deleted element the same
                // way.
                if (level?.IsValidObject != true || type?.IsValidObject != true)
                {
                    trGr.RollBack();
                    return;
                }
                // This is the private overload with the extra arguments, not a recursive call to
                // this method.
                var success = CreateToposolid(doc, type, level, topo, points, contours);
                if (!success)
                {
                    trGr.RollBack();
                    return;
                }
            }

            // commit transaction
            trGr.Assimilate();
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            // Runs on every exit path, including the early returns inside the try block.
            doc.Application.FailuresProcessing -= AlignmentCreator.FailureEventHandlers.OnFailuresProcessing;
        }
    }


    /// <summary>
    /// Prefers the point cloud already stored on the alignment's element; only a result with more
    /// than three points is accepted, so exactly three stored points still falls through to the
    /// calculated set.
    /// </summary>
    private static List<XYZ> GetAlignmentPoints(EnvAlignment alignment)
    {
        var points = new List<XYZ>();
        try
        {
            // A null Instance passes null to the storage lookup instead of resolving an element.
            points = AlignmentStorage.GetMatchReferenceSurfacePoints(alignment?.Instance == null ? null : AlignmentFactory.Element(alignment.Instance));
            if (points.Count > 3) return points;
            //if not contains reference surface points point cloud, use backup method
            points = AlignmentStorage.CalculateReferenceSurfacePoints(alignment);
        }
        catch (Exception)
        {
            //ignored
        }

        // If the first lookup throws, the initial empty list is returned; if only the backup
        // throws, the first lookup's result is returned.
        return points;
    }

    /// <summary>
    /// Tries the builders in order of preference and keeps the first valid surface; the two
    /// contour-based builders run only when at least one contour exists, while the face-mesh
    /// builder runs whenever nothing valid exists yet.
    /// </summary>
    private static TopographySurface CreateTopo(Document doc, EnvAlignment alignment, IList<XYZ> points, IList<CurveLoop> contours)
    {
        if (points.Count < 3) return null;
        var transaction = new Transaction(doc);
        // When the caller already holds an open transaction, none is started, HasStarted stays
        // false and the commit below is skipped.
        if (!doc.IsModifiable) transaction.Start("Create toposolid");
        TopographySurface topo = null;
        try
        {
            if (contours.Any()) topo = CreateTriangularTopo(doc, alignment, points, contours);
            if (!(topo?.IsValidObject ?? false) && contours.Any()) topo = CreatePolymeshTopographyAlgebraShape(doc, alignment, points, contours);
            if (!(topo?.IsValidObject ?? false)) topo = CreateTopoFromFaceMesh(doc, alignment, points, contours); //backup option
            // The input points are stored on the new surface so its geometry can be recalculated
            // from them later.
            if (topo?.IsValidObject == true) AlignmentStorage.SetMatchReferenceSurfacePoints(topo, points); //adding require point cloud for recalculating geometry

            //elements hiding
            if (AlignmentSetup.RevitVersionNumber >= 2024)
            {
                new UIDocument(doc).HideElementsOnOpenedViews(new List<Element>() { topo });
            }
        }
        catch
        {
            // ignored
        }

        // The commit runs even after a swallowed exception, keeping whatever was created before
        // the failure.
        if (transaction.HasStarted()) transaction.Commit();
        return topo;
    }


    /// <summary>
    /// Builds a surface from a temporary TopographySurface's mesh, removes every triangle whose XY
    /// centroid falls inside a reference-surface face, then rebuilds the remaining triangles as a
    /// new TopographySurface with deduplicated vertices.
    /// </summary>
    private static TopographySurface CreateTopoFromFaceMesh(Document doc, EnvAlignment alignment, IList<XYZ> points, IList<CurveLoop> contours)
    {
        ConcurrentBag<int> triToRemove;
        List<int> tris;
        var instance = alignment?.Instance;
        // Requires the alignment's element to resolve and still be valid; otherwise no geometry is
        // attempted.
        if (!((instance == null ? null : AlignmentFactory.Element(instance))?.IsValidObject ?? false)) return null;
        DMesh3 tempMeshOfRsGeometry = null;
        {
            //create a mesh with exact points from reference surface so we are going to have less errors while bool union mesh with coarse mesh
            {
                Transaction t = new Transaction(doc);
                if (!doc.IsModifiable) t.Start("Create toposolid");
                try
                {
                    var tempTopoForGeometryCopy = TopographySurface.Create(doc, points);
                    doc.Regenerate();
                    // The first Mesh in the temporary surface's geometry is converted to a DMesh3.
                    Mesh trPmFace = tempTopoForGeometryCopy?.get_Geometry(new Options() { IncludeNonVisibleObjects = true, ComputeReferences = true })?.FirstOrDefault(y => y is Mesh) as Mesh;
                    if (trPmFace != null) tempMeshOfRsGeometry = AlignmentCreator.GeometryHelpers2.ToDMesh3(trPmFace);

                    // The temporary surface is deleted in the same transaction, so only its copied
                    // mesh survives; if Create throws, the catch skips this deletion.
                    doc.Delete(tempTopoForGeometryCopy.Id);
                }
                catch (Exception)
                {
                    // ignored
                }

                if (t.HasStarted()) t.Commit();
            }

            //if transparent geometry cannot be generated we can use data which is storing in EnvAlignment storage entity (with less z accuracy)
            if (tempMeshOfRsGeometry == null) tempMeshOfRsGeometry = DirectShapeGeometry.ToDmesh3OnlyVertices(new PointSet(points));
        }
        if (tempMeshOfRsGeometry == null) return null;

        // Each collected item is a list of face vertices, later read in order as an XY polygon
        // outline.
        var refSurMesh = CrossSectionSolidBuilder.CollectFaceVertices(alignment.ReferenceSurfaceGeometry);

        if (!CollectionUtilities.AnyItems(refSurMesh)) return null;

        //subtracting of position where we are going to do BOO
        {
            triToRemove = new ConcurrentBag<int>();
            // Triangle ids are copied to a list first so the parallel loop indexes a fixed
            // snapshot while removal happens afterwards.
            tris = tempMeshOfRsGeometry.TriangleIndices().ToList();

            void ParallelTask(int i)
            {
                // An id that no longer names a valid triangle is queued for removal as well.
                var tryGetTriCenter = tempMeshOfRsGeometry.IsTriangle(tris[i]);

                if (!tryGetTriCenter) triToRemove.Add(tris[i]);
                else
                {
                    {
                        var center = tempMeshOfRsGeometry.GetTriCentroid(tris[i]);
                        // Example: a triangle with its centroid at (5, 5) lies inside a face whose
                        // outline spans 0 to 10 in X and Y, so it is queued; heights are ignored
                        // in this test.
                        var affectedByRefSurface = refSurMesh.Any(areaCurve =>
                            new Polygon2d(areaCurve.Select(p => new Vector2d(p.X, p.Y)))
                                .Contains(new Vector2d(center.x, center.y)));

                        //if contains is true the triangle should be removed
                        if (affectedByRefSurface)
                        {
                            triToRemove.Add(tris[i]);
                        }
                    }
                }
            }

            // The mesh is only read inside the parallel loop; ConcurrentBag takes the concurrent
            // adds, and removal runs sequentially afterwards because the mesh is not modified from
            // several threads.
            System.Threading.Tasks.Parallel.For(0, tris.Count, ParallelTask);
            foreach (var triIdTo in triToRemove)
            {
                // In g3, the second argument removes vertices left without triangles, and the
                // third does not force manifold preservation.
                tempMeshOfRsGeometry.RemoveTriangle(triIdTo, true, false);
            }
        }

        {
            // Vertices are keyed by the string of their rounded coordinates; each new key takes
            // the current count as its index, so the first key gets 0 and the second gets 1.
            Dictionary<string, int> uniquePoints = new Dictionary<string, int>();
            List<HashSet<string>> triangles = new List<HashSet<string>>();
            tris = tempMeshOfRsGeometry.TriangleIndices().ToList();
            for (int i = 0; i < tris.Count; i++)
            {
                var tri = new HashSet<string>();
                var tr = tempMeshOfRsGeometry.GetTriangle(tris[i]).array;
                var x = tr.Select(tempMeshOfRsGeometry.GetVertex).ToList();
                for (int j = 0; j < x.Count; j++)
                {
                    var a = DirectShapeGeometry.ToPointKey(DirectShapeGeometry.RoundVertices(x[j], GeometrySettings.RoundValue));
                    if (!uniquePoints.ContainsKey(a)) uniquePoints.Add(a, uniquePoints.Count);
                    tri.Add(a);
                }

                // The HashSet drops repeated keys, so a triangle with two corners rounding to the
                // same key has fewer than three entries and is discarded as degenerate.
                if (tri.Count.Equals(3)) triangles.Add(tri);
            }

            List<PolymeshFacet> meshFacet = new List<PolymeshFacet>();
            for (int i = 0; i < triangles.Count; i++)
            {
                List<int> quad = new List<int>();
                //check all are in cloud points list
                foreach (var q in triangles[i])
                {
                    // Every key was added to uniquePoints in the loop above, so this lookup finds
                    // an index for each corner.
                    uniquePoints.TryGetValue(q, out var indexInList);
                    quad.Add(indexInList);
                }

                if (quad.Count.Equals(3))
                {
                    meshFacet.Add(new PolymeshFacet(quad[0], quad[1], quad[2]));
                }
            }

            // Vertex positions are parsed back from the dictionary keys, so the rounded
            // coordinates become the final surface coordinates.
            var vertices = uniquePoints.Select(x => x.Key.ToXYZ()).ToList();
            //check is valid mesh
            if (vertices.Count < 3) return null;

            TopographySurface topo = null;
            try
            {
                // The facet set is validated before Create, and the transaction opens only if that
                // check passes.
                if (TopographySurface.IsValidFaceSet(meshFacet, vertices))
                {
                    var transaction = new Transaction(doc);
                    if (!doc.IsModifiable) transaction.Start("Create toposolid");
                    try
                    {
                        topo = TopographySurface.Create(doc, vertices, meshFacet);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    if (transaction.HasStarted()) transaction.Commit();
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return topo;
        }
    }

    /// <summary>
    /// Triangulates the contour outlines in 2D with DelaunayMesher, then lifts each mesh vertex to
    /// a height taken from the input points and converts the mesh to a TopographySurface.
    /// </summary>
    private static TopographySurface CreatePolymeshTopographyAlgebraShape(Document doc, EnvAlignment alignment, IList<XYZ> points, IList<CurveLoop> contours)
    {
        if (points.Count < 3 || !contours.Any()) return null;
        try
        {
            // Maps rounded XY to Z; when several points round to the same XY, the first point's Z
            // is kept.
            Dictionary<HomogeneousPoint, double> zValues = new Dictionary<HomogeneousPoint, double>();
            foreach (var point in points)
            {
                var triPoint = new HomogeneousPoint(point.X, point.Y, 1, false);
                var triPointRound = DirectShapeGeometry.RoundVertices(triPoint, GeometrySettings.RoundValue);
                if (!zValues.TryGetValue(triPointRound, out _))
                    zValues.Add(triPointRound, point.Z);
            }

            List<Shape> ps = new List<Shape>();

            foreach (var singleContour in contours)
            {
                // Each contour is tessellated, near-duplicate points closer than
                // ShortCurveTolerance are dropped, and the XY is rounded to match the lookup keys.
                var pointList = singleContour
                    .SelectMany(curve => curve.Tessellate())
                    .DistinctByDistance(GeometrySettings.ShortCurveTolerance)
                    .Select(x => DirectShapeGeometry.RoundVertices(new HomogeneousPoint(x.X, x.Y, 1, false), GeometrySettings.RoundValue))
                    .ToList();
                ps.Add(new Shape(pointList));
            }

            // Example: a longest contour of length 500 gives a limit of 100.
            var maxBoundaryDimensionExtend = contours.Any() ? contours.Max(x => x.GetExactLength()) / 5 : double.MaxValue;
            var param = new ItemFilter();
            param.SetInvert(false);
            param.SetStrict(false);
            param.SetEnabled(false);
            param.SetLimit(maxBoundaryDimensionExtend);
            param.SetItems(ps);
            var mesher = new DelaunayMesher();
            mesher = mesher.Triangulate(param);
            // The mesher returns flat vertex indices, which are regrouped in threes into Index3i
            // triangles below.
            var triangles = mesher.GetTriangles().SelectMany(x => x.VertexIndices).ToArray();
            var vertices = mesher.GetPoints().Select(x => new Vector3d(x.X, x.Y, 0)).ToArray();
            List<Index3i> listTriangles = new List<Index3i>();
            for (int i = 0; i < triangles.Length; i += 3)
            {
                var tri = new Index3i(triangles[i], triangles[i + 1], triangles[i + 2]);
                listTriangles.Add(tri);
            }

            var mesh = DMesh3Builder.Build<Vector3d, Index3i, Vector3f>(vertices, listTriangles);
            foreach (var v in mesh.VertexIndices())
            {
                var p = mesh.GetVertex(v);
                var roundedPoint = DirectShapeGeometry.RoundVertices(new HomogeneousPoint(p.x, p.y, 1, false), GeometrySettings.RoundValue);
                // When the vertex's rounded XY is in the map, its stored Z is passed to
                // RoundVertices together with the vertex.
                if (zValues.TryGetValue(roundedPoint, out var z))
                {
                    mesh.SetVertex(v, DirectShapeGeometry.RoundVertices(p, z));
                }
                else
                {
                    // Otherwise the nearest input point is chosen by 3D distance from the vertex
                    // at zero height, so the points' own heights affect the ranking.
                    var closestPoint = points.OrderBy(x => x.DistanceTo(p.ToXYZ())).FirstOrDefault();
                    if (closestPoint != null)
                    {
                        mesh.SetVertex(v, DirectShapeGeometry.RoundVertices(p, closestPoint.Z));
                    }
                }
            }

            return mesh == null ? null : DirectShapeGeometry.ToTopographySurface(mesh, doc);
        }
        catch (Exception)
        {
            // ignored
        }

        return null;
    }


    /// <summary>
    /// First cuts one region per contour out of a vertex-only mesh and appends the pieces; if that
    /// yields no valid surface, it falls back to a SiteSubRegion on a temporary surface and copies
    /// that subregion's mesh into a new surface.
    /// </summary>
    private static TopographySurface CreateTriangularTopo(Document doc, EnvAlignment alignment, IList<XYZ> points, IList<CurveLoop> contours)
    {
        if (points.Count < 3 || !contours.Any()) return null;
        TopographySurface mesh = null;

        // The alignment structure's bounding box is scaled by 2, and the first four of its points,
        // flattened, are added as extra vertices around the data.
        var box = AlignmentDataExtensions.GetBoundingBox(alignment.Structure);
        box = GeneralExtensions.Scale(box, 2);
        var corners = GeneralExtensions.GetPoints(box, true).Take(4).Select(x => GeneralExtensions.Flat(x, 0)).ToList();
        for (int index = 0; index < corners.Count; index++)
        {
            var closestPoint = points.OrderBy(x => x.DistanceTo(corners[index])).FirstOrDefault();
            // Each corner takes the Z of the input point nearest to it, measured with the corner
            // at zero height.
            corners[index] = GeneralExtensions.Flat(corners[index], closestPoint.Z);
        }

        var allPoints = points.ToList();
        allPoints.AddRange(corners);
        allPoints = GeneralExtensions.DistinctXY(allPoints, 3);

        try
        {
            var dMesh3 = DirectShapeGeometry.ToDmesh3OnlyVertices(new PointSet(allPoints));

            var polyline = new MeshRegionCutter(dMesh3, false);
            var result = new DMesh3(true, false, false, false);
            foreach (var singleContour in contours)
            {
                // Only each curve's start point is used, so arcs and splines become straight
                // chords between their ends.
                var pointList = singleContour.Select(x => x.GetEndPoint(0)).Select(x => x.ToVector2d());
                var t = polyline.BuildRegion(new Polygon2d(pointList), true);
                // A contour whose region cannot be built is skipped while the others are still
                // appended.
                if (t == null) continue;
                var subMesh = t.Region?.SubMesh;
                if (subMesh != null)
                {
                    MeshEditor.Append(result, subMesh);
                }
            }


            mesh = result == null ? null : DirectShapeGeometry.ToTopographySurface(result, doc);
        }
        catch (Exception)
        {
            // ignored
        }

        if (mesh?.IsValidObject == true) return mesh;

        //Concentric Contours the create mesh method is frequent do an error causing crushes
        if (!SiteSubRegion.IsValidBoundary(contours)) return null;
        var transaction = new Transaction(doc);
        if (!doc.IsModifiable) transaction.Start("Create toposolid");
        TopographySurface tempTopoForBoundCreation = null;
        SiteSubRegion topo = null;
        try
        {
            // The temporary surface exists only to host the subregion and is deleted in the
            // finally block whether or not the copy succeeds.
            tempTopoForBoundCreation = TopographySurface.Create(doc, allPoints);
            topo = SiteSubRegion.Create(doc, contours, tempTopoForBoundCreation.Id);
            doc.Regenerate();
            // If no Mesh is found, reading NumTriangles throws, which the catch absorbs, leaving
            // mesh as whatever the first attempt produced.
            Mesh createdMesh = topo?.TopographySurface?.get_Geometry(new Options() { IncludeNonVisibleObjects = true, ComputeReferences = true })?.FirstOrDefault(x => x is Mesh) as Mesh;

            Dictionary<string, int> uniquePoints = new Dictionary<string, int>();
            List<HashSet<string>> triangles = new List<HashSet<string>>();

            for (int contTriangle = 0; contTriangle < createdMesh.NumTriangles; contTriangle++)
            {
                MeshTriangle item = createdMesh.get_Triangle(contTriangle);
                HashSet<string> tri = new HashSet<string>();
                for (int i = 0; i < 3; i++)
                {
                    // Here the key is the rounded XYZ's ToString, and it is parsed back with ToXYZ
                    // when the vertex list is rebuilt.
                    string a = DirectShapeGeometry.RoundVertices(item.get_Vertex(i), GeometrySettings.RoundValue).ToString();
                    if (!uniquePoints.ContainsKey(a)) uniquePoints.Add(a, uniquePoints.Count);
                    tri.Add(a);
                }

                if (tri.Count.Equals(3)) triangles.Add(tri);
            }

            List<PolymeshFacet> meshFacet = new List<PolymeshFacet>();
            for (int i = 0; i < triangles.Count; i++)
            {
                List<int> quad = new List<int>();
                //check all are in cloud points list
                foreach (var q in triangles[i])
                {
                    uniquePoints.TryGetValue(q, out var indexInList);
                    quad.Add(indexInList);
                }

                if (quad.Count.Equals(3))
                {
                    meshFacet.Add(new PolymeshFacet(quad[0], quad[1], quad[2]));
                }
            }

            // allPoints is replaced with the deduplicated mesh vertices, and the facet indices
            // refer to these.
            allPoints = uniquePoints.Select(x => x.Key.ToXYZ()).ToList();
            if (TopographySurface.IsValidFaceSet(meshFacet, allPoints))
            {
                mesh = TopographySurface.Create(doc, allPoints, meshFacet);
            }
        }
        catch (Exception)
        {
            // ignored
        }
        finally
        {
            if (tempTopoForBoundCreation?.IsValidObject == true) doc.Delete(tempTopoForBoundCreation.Id);
        }

        if (transaction.HasStarted()) transaction.Commit();
        return mesh;
    }

    /// <summary>
    /// Converts the surface to a toposolid and checks it; if the conversion fails or the profile
    /// count is wrong, the solid is rebuilt from the contours. On success, the points are stored on
    /// it and the source surface is deleted.
    /// </summary>
    private static bool CreateToposolid(Document doc, ElementType type, Level level, TopographySurface topoTop, IList<XYZ> points, IList<CurveLoop> contours)
    {
        var result = false;
        // Without a valid source surface no transaction is opened.
        if (!(topoTop?.IsValidObject ?? false)) return result;
        var transaction = new Transaction(doc);
        if (!doc.IsModifiable) transaction.Start("Create toposolid");
        try
        {
            Element toposolid = Toposolid.CreateFromTopographySurface(doc, topoTop.Id, type.Id, level.Id);
            // A sketch with another number of profiles than contours means the conversion merged or
            // dropped regions, so the solid is made again from the contours themselves.
            if (!HideSubRegion(toposolid, contours.Count) && contours.Any())
            {
                if (toposolid?.IsValidObject ?? false) doc.Delete(toposolid.Id);
                toposolid = CreateToposolidElement(doc, points, contours, type, level);
            }

            if (toposolid?.IsValidObject ?? false)
            {
                AlignmentStorage.SetMatchReferenceSurfacePoints(toposolid, points);
                result = true;
                // The source surface goes only once a valid solid exists.
                try
                {
                    if (topoTop?.IsValidObject ?? false) doc.Delete(topoTop.Id);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            else
            {
                // Reached when neither the conversion nor the rebuild gave a valid element; the
                // method then returns false, so the caller rolls the group back.
                new TaskDialog(AlignmentCreator.Localizer.GetLocalizedText(StringTable.Get(-923250229)))
                {
                    TitleAutoPrefix = false,
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    MainInstruction = AlignmentCreator.Localizer.GetLocalizedText(StringTable.Get(-923251008))
                }.Show();
            }
        }
        catch (Exception)
        {
            // ignored
        }

        // Committed even on failure, but a false result still leads the caller to roll back the
        // group.
        if (transaction.HasStarted()) transaction.Commit();
        return result;
    }

    /// <summary>
    /// Whether the toposolid's sketch holds exactly one profile per contour.
    /// </summary>
    private static bool HideSubRegion(Element element, int id)
    {
        try
        {
            if (!(element?.IsValidObject ?? false)) return false;
            // The cast throws for any element that is not a Toposolid, and the catch then yields
            // false.
            var sketch = element.Document.GetElement(((Toposolid)element).SketchId) as Sketch;
            // Each CurveArray in Profile is one loop; for example, two contours and a sketch with
            // two loops return true, while one merged loop returns false.
            if (sketch?.IsValidObject ?? false) return id.Equals(sketch.Profile.Cast<CurveArray>().Count());
        }
        catch (Exception)
        {
            // ignored
        }

        return false;
    }

    private static Element CreateToposolidElement(Document doc, IList<XYZ> points, IList<CurveLoop> contours, ElementType type, Level level)
    {
        Element toposolid = null;
        try
        {
            // With a variable layer the points are shifted so the lowest sits just under the level,
            // and the solid is moved back by the same offset afterwards.
            var variableLayerIndex = ((ToposolidType)type).GetCompoundStructure().VariableLayerIndex;
            // A VariableLayerIndex of -1 means the type has no variable layer, so no shift is
            // applied.
            var elevationOffset = 0d;
            // Example: ProjectElevation 100, lowest Z 130 and tolerance d give an offset of d −
            // 30, which moves the lowest point to 100 + d.
            if (!variableLayerIndex.Equals(-1) && points.Any())
                elevationOffset = level.ProjectElevation - (points.Min(p => p.Z) - GeometrySettings.DistanceTolerance);
            if (!elevationOffset.Equals(0d)) points = points.Select(p => new XYZ(p.X, p.Y, p.Z + elevationOffset)).ToList();

            try
            {
                // This first attempt passes both the contours and the (possibly shifted) points.
                toposolid = Toposolid.Create(doc, contours, points, type.Id, level.Id);
            }
            catch (Exception)
            {
                // ignored
            }

            if (!(toposolid?.IsValidObject ?? false) && points.Any())
            {
                try
                {
                    // Second attempt from the contours alone.
                    toposolid = Toposolid.Create(doc, contours, type.Id, level.Id);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // The move is the negated offset along Z; in the example, d − 30 becomes an upward
            // move of 30 − d, which restores the original heights.
            if ((toposolid?.IsValidObject ?? false) && !elevationOffset.Equals(0d))
                ElementTransformUtils.MoveElement(doc, toposolid.Id, XYZ.BasisZ.Negate() * elevationOffset);
        }
        catch (Exception)
        {
            // ignored
        }

        return toposolid;
    }
}
