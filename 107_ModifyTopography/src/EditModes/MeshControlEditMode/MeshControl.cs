/*
 * Builds a "sketch mesh" of edit points and guide curves over the current topography surface or
 * toposolid, places point family instances for them, and draws the outer guide curves as one
 * pinned direct shape. CreateSketchMesh takes a grid from the element's bounding box and sorts its
 * vertices into interior and exterior by casting rays down at the element. It then slices the
 * element along every grid line inside a transaction that is rolled back, and turns the slices
 * into SketchMeshRow objects. A second, committed transaction creates the visible elements.
 * RemovePreviousSketchMesh deletes the elements of the mesh held in
 * MeshControlSettings.CurrentSketchMesh, and CreateSketchMesh calls it before each rebuild. State
 * is shared through the static MeshControlSettings and PreviousMeshDensity, which let a repeat
 * call with an unchanged density return without rebuilding.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.SketchMesh;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using static ModifyTopography.Common.Settings.EditingSettings;

namespace ModifyTopography.EditModes.MeshControlEditMode
{
    internal static class MeshControl
    {
        /// <summary>
        /// Density used for the last completed build; -1 until CreateSketchMesh first finishes, and
        /// compared against MeshControlSettings.MeshDensity to skip unneeded rebuilds.
        /// </summary>
        public static double PreviousMeshDensity = -1;

        /// <summary>
        /// Rebuilds the sketch mesh from scratch unless nothing relevant changed. Results land in
        /// MeshControlSettings.CurrentSketchMesh and OriginalSketchMesh, and the created family
        /// instances and direct shape are stored on the mesh so RemovePreviousSketchMesh can delete
        /// them later.
        /// </summary>
        public static void CreateSketchMesh()
        {


            var topographySurface = ModifyTopographyEntities.TopoContainer.TopographySurface;
            // The ray filter holds exactly one element id: the topography surface when it is
            // valid, otherwise the toposolid, so ray hits come only from the element being edited.
            var filter = new List<ElementId>();
            if (topographySurface != null && topographySurface.IsValidObject)
                filter.Add(ModifyTopographyEntities.TopoContainer.TopographySurface.Id);
            else
                filter.Add(ModifyTopographyEntities.TopoContainer.Toposolid.Id);

            // Rays are evaluated in PluginSettings.TempView3D and report face hits only.
            var referenceIntersector = new ReferenceIntersector(filter, FindReferenceTarget.Face, PluginSettings.TempView3D);


            // Early exit: with an existing mesh, a recorded density and no forced rebuild, nothing
            // is redone. Example: previous density 10, current 10, PerformRebuild false, so
            // return; if PerformRebuild is true or the density became 12, the mesh is rebuilt.
            if (MeshControlSettings.CurrentSketchMesh != null)
                if (PreviousMeshDensity != -1)
                    if (MeshControlSettings.MeshDensity.Equals(PreviousMeshDensity) &&
                        !RebuildSketchMeshHandler.PerformRebuild)
                        return;

            // The flag is consumed here so the next call with the same density returns early again
            // unless another rebuild is requested.
            RebuildSketchMeshHandler.PerformRebuild = false;

            // Old edit point instances and direct shapes must go before new ones are created,
            // since CurrentSketchMesh is replaced at the end.
            RemovePreviousSketchMesh();
            var mainRectangle = new BoundingBoxXYZ();
            if (ModifyTopographyEntities.TopoContainer.TopographySurface != null &&
                ModifyTopographyEntities.TopoContainer.TopographySurface.IsValidObject)
                mainRectangle = ModifyTopographyEntities.TopoContainer.TopographySurface.get_BoundingBox(null);
            else if (ModifyTopographyEntities.TopoContainer.Toposolid != null &&
                     ModifyTopographyEntities.TopoContainer.Toposolid.IsValidObject)
                mainRectangle = ModifyTopographyEntities.TopoContainer.Toposolid.get_BoundingBox(null);

            // Grid vertices sit one unit below the element's lowest point; exterior edit points
            // keep this elevation because they are built straight from these vertices.
            var defaultZLevel = mainRectangle.Min.Z - 1;
            var sketchGridGenerator =
                new BoundingBoxGridGenerator(mainRectangle, MeshControlSettings.MeshDensity,
                    MeshControlSettings.MeshDensity, defaultZLevel);
            // Cell sizes computed by the grid generator are published to the settings for other
            // code to read.
            MeshControlSettings.GridLength = sketchGridGenerator.CellLength;
            MeshControlSettings.GridWidth = sketchGridGenerator.CellWidth;
            var sketchMesh = new SketchMesh
            {
                SketchGridGenerator = sketchGridGenerator, GridLines = sketchGridGenerator.GridLines
            };

            // A vertex counts as interior when a ray cast down (negative Z) from
            // x.Flat(GridSettings.ExtremeElevation) hits the filtered element; vertices with no
            // hit fall outside it in plan.
            sketchMesh.InteriorPoints = sketchGridGenerator.Vertices
                .Where(x => referenceIntersector.FindNearest(x.Flat(GridSettings.ExtremeElevation),
                    XYZ.BasisZ.Negate()) != null).ToList();
            // Exterior points are every grid vertex that produced no hit.
            sketchMesh.ExteriorPoints = sketchGridGenerator.Vertices.Except(sketchMesh.InteriorPoints).ToList();
            // Interior edit points sit where the downward ray meets the element's face; the ray is
            // cast again here, and the filter above guarantees it returns a hit.
            sketchMesh.InteriorEditPoints = sketchMesh.InteriorPoints.Select(x =>
                new EditPoint(referenceIntersector.FindNearest(x.Flat(GridSettings.ExtremeElevation), XYZ.BasisZ.Negate())
                    .GetReference().GlobalPoint) {IsInsidePoint = true}).ToList();
            sketchMesh.ExteriorEditPoints = sketchMesh.ExteriorPoints
                .Select(x => new EditPoint(x) {IsInsidePoint = false}).ToList();

            var allEditPoints = new List<EditPoint>();
            allEditPoints.AddRange(sketchMesh.InteriorEditPoints);
            allEditPoints.AddRange(sketchMesh.ExteriorEditPoints);


            // This transaction is only a workspace for slicing and is rolled back at the end, so
            // the view changes below and any model changes made by slicing are discarded.
            using (var t = new Transaction(GlobalSettings.Document))
            {
                t.Start("Slicing topography surface");

                // Section box and crop box are switched off for the slicing work; the rollback
                // restores them.
                PluginSettings.TempView3D.IsSectionBoxActive = false;
                PluginSettings.TempView3D.CropBoxActive = false;

                var allLines = new List<List<Line>> {sketchGridGenerator.HorizontalLines, sketchGridGenerator.VerticalLines };
                foreach (var lins in allLines)
                {
                    // allLines holds horizontal lines first and vertical lines second, so list
                    // index 0 means horizontal orientation.
                    var segmentOrientation = allLines.IndexOf(lins).Equals(0)
                        ? MeshSegmentOrientation.Horizontal
                        : MeshSegmentOrientation.Vertical;
                
                    foreach (var grx in lins)
                    {
                        // An unbound copy is used so Project returns the distance to the infinite
                        // line and a parameter along it, not a result clamped to the segment ends.
                        var directionLine = grx.Clone() as Line;
                        directionLine.MakeUnbound();

                        // Keeps the edit points lying on this grid line in plan: each point is
                        // moved to the line's Z and kept if its projection distance is under the
                        // small tolerance.
                        var filteredEditPoints = allEditPoints.Where(x => directionLine.Project(x.OriginalPoint.Flat(directionLine.Origin.Z)).Distance < 0.0032808398950131233)
                                .ToList();
                        // some lines doesn't have a nearest point in XY
                        if (!filteredEditPoints.Any()) continue;

                        // Vertical cutting plane through the grid line, spanned by the line
                        // direction and the Z axis.
                        var pl = Plane.CreateByOriginAndBasis(grx.GetEndPoint(0), grx.Direction, XYZ.BasisZ);
                        var curveLoops = new List<CurveLoop>();
                        // Slicing failures are swallowed; curveLoops then stays empty and the line
                        // is skipped just below.
                        try
                        {
                            if (topographySurface != null &&
                                topographySurface.IsValidObject)
                                curveLoops = ModifyTopography
                                    .Geometry.TopographyFunctions
                                    .SplitMeshByVerticalPlane(ModifyTopographyEntities.TopoContainer
                                            .TopographySurface
                                            .GetMesh(),
                                        pl);
                            else if (ModifyTopographyEntities.TopoContainer.Toposolid != null &&
                                     ModifyTopographyEntities.TopoContainer.Toposolid.IsValidObject)
                                curveLoops = ToposolidFunctions.SliceToposolid(ModifyTopographyEntities.TopoContainer.Toposolid, grx);
                        }
                        catch (Exception)
                        {

                        }

                        // No slice profile means no row for this grid line.
                        if (!curveLoops.Any()) continue;

                        var filteredCurveLoops = new List<CurveLoop>();
                        // Orients each loop to run in increasing parameter along the direction
                        // line. Example: start projects to 5.0 and end to 2.0, so the loop is
                        // flipped to run from 2.0 to 5.0.
                        foreach (var cloop in curveLoops)
                        {
                            var cl = cloop;
                            var startProjection = directionLine.Project(cloop.First().GetEndPoint(0)).Parameter;
                            var endProjection = directionLine.Project(cloop.Last().GetEndPoint(1)).Parameter;
                            if (startProjection > endProjection) cl.Flip();
                            filteredCurveLoops.Add(cl);
                        }

                        // Loops are ordered by where they start along the line so a row receives
                        // them in sequence.
                        filteredCurveLoops = filteredCurveLoops.OrderBy(x => directionLine.Project(x.First().GetEndPoint(0))
                            .Parameter).ToList();
                        var sketchRow = new SketchMeshRow(segmentOrientation, filteredEditPoints, directionLine, filteredCurveLoops,
                            false);
                        // Rows whose spline could not be built are dropped.
                        if (sketchRow.Spline != null) sketchMesh.SketchMeshRows.Add(sketchRow);

                    }
                }

                // Optional boundary rows: polylines through the outermost columns and rows of
                // exterior points, closing the mesh around its edge.
                if (MeshControlSettings.BoundaryPoints)
                {
                    var allIntEditPoints = new List<EditPoint>();
                    foreach (var row in sketchMesh.SketchMeshRows)
                        allIntEditPoints.AddRange(row.InteriorEditPoints);

                    // A point can belong to both a horizontal and a vertical row, so duplicates
                    // are removed by Id, keeping the first seen.
                    allIntEditPoints = allIntEditPoints.GroupBy(x => x.Id).Select(x => x.First()).ToList();


                    var allExtEditPoints = new List<EditPoint>();
                    foreach (var row in sketchMesh.SketchMeshRows)
                        allExtEditPoints.AddRange(row.ExteriorEditPoints);

                    allExtEditPoints = allExtEditPoints.GroupBy(x => x.Id).Select(x => x.First()).ToList();
                    // Handles each orientation value in turn: the vertical branch groups points
                    // into columns by X, every other value into rows by Y.
                    foreach (MeshSegmentOrientation ms in Enum.GetValues(typeof(MeshSegmentOrientation)))
                    {
                        var grps = new List<List<EditPoint>>();
                        if (ms.Equals(MeshSegmentOrientation.Vertical))
                        {
                            // Columns are exterior points sharing X rounded to 3 decimals, with at
                            // least two points each, ordered by X.
                            grps = allExtEditPoints
                                .GroupBy(x => Math.Round(x.OriginalPoint.X, 3))
                                .Select(x => x.ToList()).Where(x => x.Count >= 2)
                                .OrderBy(x => x.First().OriginalPoint.X).ToList();
                            if (!grps.Any()) continue;

                            // Points inside each column are ordered by Y so consecutive points
                            // form the polyline in order.
                            for (var i = 0; i < grps.Count; i++)
                                grps[i] = grps[i].OrderBy(x => x.OriginalPoint.Y).ToList();

                            // Only the first and last columns, the outer edges of the grid, become
                            // boundary rows.
                            grps = new List<List<EditPoint>> { grps.First(), grps.Last() };
                            foreach (var endPointsGroup in grps)
                            {
                                // Marks whether any interior edit point shares this column's
                                // rounded X; the flag is passed to the row constructor.
                                var hasIntPoints = allIntEditPoints.Where(x =>
                                        Math.Round(x.OriginalPoint.X, 3).Equals(Math.Round(endPointsGroup.First().OriginalPoint.X, 3)))
                                    .Any();
                                // Reference line runs along Y through the column's first point.
                                var refLine = Line.CreateUnbound(endPointsGroup.First().OriginalPoint, XYZ.BasisY);
                                var points = endPointsGroup.Select(x => x.OriginalPoint)
                                    .Where(x => x != null)
                                    .ToList();
                                points = points.DistinctXY(6).ToList();

                                // A polyline needs at least two distinct points.
                                if (points.Count < 2) continue;

                                // Joins consecutive points into segments; for example 4 points
                                // give 3 lines, from 0→1, 1→2 and 2→3.
                                var pieLines = Enumerable
                                    .Range(0, points.Count - 1)
                                    .Select(i => Line.CreateBound(points[i], points[i + 1])).ToList();
                                var curveLoop = CurveLoop.Create(pieLines.Cast<Curve>().ToList());
                                var segment = new SketchMeshRow(ms, endPointsGroup, refLine, new List<CurveLoop> { curveLoop },
                                    hasIntPoints);
                                if (segment.Spline == null) continue;
                                sketchMesh.SketchMeshRows.Add(segment);
                            }
                        }
                        else
                        {
                            // Mirror of the vertical branch: rows are grouped by rounded Y, sorted
                            // by X, and only the first and last rows are kept.
                            grps = allExtEditPoints
                                .GroupBy(x => Math.Round(x.OriginalPoint.Y, 3))
                                .Select(x => x.ToList()).Where(x => x.Count >= 2)
                                .OrderBy(x => x.First().OriginalPoint.Y).ToList();
                            if (!grps.Any()) continue;

                            for (var i = 0; i < grps.Count; i++)
                                grps[i] = grps[i].OrderBy(x => x.OriginalPoint.X).ToList();

                            grps = new List<List<EditPoint>> { grps.First(), grps.Last() };
                            {

                                foreach (var endPointsGroup in grps)
                                {

                                    var hasIntPoints = allIntEditPoints.Where(x =>
                                            Math.Round(x.OriginalPoint.Y, 3).Equals(Math.Round(endPointsGroup.First().OriginalPoint.Y, 3)))
                                        .Any();
                                    // Reference line runs along X through the row's first point.
                                    var refLine = Line.CreateUnbound(endPointsGroup.First().OriginalPoint, XYZ.BasisX);
                                    var points = endPointsGroup.Select(x => x.OriginalPoint)
                                        .Where(x => x != null)
                                        .ToList();
                                    points = points.DistinctXY(6).ToList();

                                    if (points.Count < 2) continue;

                                    var pieLines = Enumerable
                                        .Range(0, points.Count - 1)
                                        .Select(i => Line.CreateBound(points[i], points[i + 1])).ToList();
                                    var curveLoop = CurveLoop.Create(pieLines.Cast<Curve>().ToList());
                                    var segment = new SketchMeshRow(ms, endPointsGroup, refLine, new List<CurveLoop> { curveLoop },
                                        hasIntPoints);
                                    if (segment.Spline == null) continue;
                                    sketchMesh.SketchMeshRows.Add(segment);
                                }
                            }
                        }
                    }
                }
                // Rollback discards the slicing workspace; only the in-memory rows built inside it
                // are kept.
                t.RollBack();
            }

            // The mesh's edit point lists are replaced with the points that actually ended up in
            // rows, deduplicated by Id, so grid points that joined no row get no instance.
            var allInternalEditPoints = new List<EditPoint>();
            foreach (var row in sketchMesh.SketchMeshRows)
                allInternalEditPoints.AddRange(row.InteriorEditPoints);
            sketchMesh.InteriorEditPoints = allInternalEditPoints.GroupBy(x => x.Id).Select(x => x.First()).ToList();

            allInternalEditPoints = new List<EditPoint>();
            foreach (var row in sketchMesh.SketchMeshRows)
                allInternalEditPoints.AddRange(row.ExteriorEditPoints);
            sketchMesh.ExteriorEditPoints = allInternalEditPoints.GroupBy(x => x.Id).Select(x => x.First()).ToList();


            // Second transaction creates and commits the visible mesh elements.
            using (var t = new Transaction(GlobalSettings.Document))
            {
                t.Start("Modify Topography Command");


                var currentView = GlobalSettings.Document.ActiveView;
                try
                {
                    // Makes the adaptive points category, the categories of both point families
                    // and their subcategories visible in the active view; any failure here is
                    // ignored so placement still proceeds.
                    var pointCategory =
                        Category.GetCategory(GlobalSettings.Document, BuiltInCategory.OST_AdaptivePoints);
                    if (currentView.CanCategoryBeHidden(pointCategory.Id))
                    {
                        currentView.SetCategoryHidden(pointCategory.Id, false);
                    }

                    var parentCats = new List<Category>();
                    parentCats.Add(PluginSettings.AdaptivePointFS.Family.FamilyCategory);
                    parentCats.Add(PluginSettings.NonAdaptivePointFS.Family.FamilyCategory);
                    foreach (var parentCat in parentCats)
                    {
                        try
                        {
                            if (currentView.CanCategoryBeHidden(parentCat.Id))
                            {
                                currentView.SetCategoryHidden(parentCat.Id, false);
                            }
                        }
                        catch
                        {
                            // ignored
                        }

                        foreach (Category subCat in parentCat.SubCategories)
                        {
                            if (currentView.CanCategoryBeHidden(subCat.Id))
                            {
                                try
                                {
                                    currentView.SetCategoryHidden(subCat.Id, false);
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }

                // A family symbol must be active before instances of it can be placed;
                // regeneration follows activation.
                if (!PluginSettings.AdaptivePointFS.IsActive)
                {
                    PluginSettings.AdaptivePointFS.Activate();
                    GlobalSettings.Document.Regenerate();
                }

                // Each interior edit point gets an instance at its OriginalPoint, stored on the
                // point so it can be moved or deleted later.
                sketchMesh.InteriorEditPoints.ForEach(x => x.FamilyInstance = GlobalSettings.Document.Create
                    .NewFamilyInstance(x.OriginalPoint, PluginSettings.AdaptivePointFS, StructuralType.NonStructural));
                try
                {
                    // Unhides only instances that were created and are still valid.
                    currentView.UnhideElements(sketchMesh.InteriorEditPoints.Where(x => x.FamilyInstance?.IsValidObject == true)
                        .Select(x => x.FamilyInstance.Id).ToList());
                }
                catch
                {
                    // ignored
                }

                if (!PluginSettings.NonAdaptivePointFS.IsActive)
                {
                    PluginSettings.NonAdaptivePointFS.Activate();
                    GlobalSettings.Document.Regenerate();
                }

                // Exterior edit points get instances the same way, each stored on its point.
                sketchMesh.ExteriorEditPoints.ForEach(x => x.FamilyInstance = GlobalSettings.Document.Create
                    .NewFamilyInstance(x.OriginalPoint, PluginSettings.AdaptivePointFS, StructuralType.NonStructural));

                if (sketchMesh.ExteriorEditPoints.Any())
                    try
                    {
                        currentView.UnhideElements(sketchMesh.ExteriorEditPoints
                            .Where(x => x.FamilyInstance?.IsValidObject == true).Select(x => x.FamilyInstance.Id)
                            .ToList());
                    }
                    catch
                    {
                        // ignored
                    }

                // Splines of rows not marked IsInternalSpline are gathered into one generic model
                // direct shape, pinned so it stays in place.
                var directShapeCurves = sketchMesh.SketchMeshRows.Where(x => !x.IsInternalSpline).Select(x => x.Spline)
                    .Where(x => x != null).ToList();
                if (directShapeCurves.Any())
                {
                    sketchMesh.DirectShapeSegments = DirectShapeFactory.CreateDirectShape(GlobalSettings.Document,
                        directShapeCurves, "SketchMesh", BuiltInCategory.OST_GenericModel);
                    sketchMesh.DirectShapeSegments.Pinned = true;
                }

                t.Commit();
            }

            // After commit, splines are split by orientation for use through the mesh object.
            sketchMesh.HorizontalSplines = sketchMesh.SketchMeshRows
                .Where(x => x.Orientation.Equals(MeshSegmentOrientation.Horizontal))
                .Where(x => x.Spline != null).Select(x => x.Spline).ToList();
            sketchMesh.VerticalSplines = sketchMesh.SketchMeshRows
                .Where(x => x.Orientation.Equals(MeshSegmentOrientation.Vertical)).Where(x => x.Spline != null)
                .Select(x => x.Spline).ToList();

            // Current and original settings both refer to the same mesh object.
            MeshControlSettings.CurrentSketchMesh = sketchMesh;
            MeshControlSettings.OriginalSketchMesh = sketchMesh;
            // Recording the density enables the early return on the next call.
            PreviousMeshDensity = MeshControlSettings.MeshDensity;
        }

        /// <summary>
        /// Deletes the family instances on both edit point lists of CurrentSketchMesh, plus its two
        /// direct shapes, in one transaction; it does nothing when no mesh exists and leaves
        /// CurrentSketchMesh itself set.
        /// </summary>
        public static void RemovePreviousSketchMesh()
        {
            if (MeshControlSettings.CurrentSketchMesh == null) return;


            using (var t = new Transaction(GlobalSettings.Document))
            {
                // A failure to start the transaction is ignored and the deletions are still
                // attempted.
                try
                {
                    t.Start("Modify Topography Command");
                }
                catch
                {
                    // ignored
                }

                // Only instances that exist and are still valid are deleted, so points without
                // instances or with already deleted instances are skipped.
                var editPointFamilyInstances = MeshControlSettings.CurrentSketchMesh.InteriorEditPoints
                    .Select(x => x.FamilyInstance)
                    .Where(x => x?.IsValidObject == true)
                    .ToList();

                try
                {
                    GlobalSettings.Document.Delete(editPointFamilyInstances.Select(x => x.Id).ToList());
                }
                catch
                {
                    // ignored
                }

                editPointFamilyInstances = MeshControlSettings.CurrentSketchMesh.ExteriorEditPoints
                    .Select(x => x.FamilyInstance)
                    .Where(x => x?.IsValidObject == true)
                    .ToList();
                try
                {
                    GlobalSettings.Document.Delete(editPointFamilyInstances.Select(x => x.Id).ToList());
                }
                catch
                {
                    // ignored
                }

                // Each direct shape is deleted on its own, and only when it is still a valid
                // element.
                if (MeshControlSettings.CurrentSketchMesh.DirectShapeSegments?.IsValidObject == true)
                    try
                    {
                        GlobalSettings.Document.Delete(new List<ElementId>
                            {MeshControlSettings.CurrentSketchMesh.DirectShapeSegments.Id});
                    }
                    catch
                    {
                        // ignored
                    }

                if (MeshControlSettings.CurrentSketchMesh.DirectShapeConnectionLines?.IsValidObject == true)
                    try
                    {
                        GlobalSettings.Document.Delete(new List<ElementId>
                            {MeshControlSettings.CurrentSketchMesh.DirectShapeConnectionLines.Id});
                    }
                    catch
                    {
                        // ignored
                    }

                // Commit failures are ignored, so a failed cleanup does not stop the caller from
                // building a new mesh.
                try
                {
                    t.Commit();
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
