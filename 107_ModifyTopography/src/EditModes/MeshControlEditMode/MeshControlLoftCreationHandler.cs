/*
 * Runs as a Revit external-event handler that moves a topography surface or toposolid onto a
 * lofted mesh-control sketch. It first finds where the element's boundary crosses a set of
 * vertical grid solids. It then casts each grid vertex down onto the topography inside a
 * transaction group that is rolled back, and lifts each hit point vertically onto the new loft
 * face, optionally blending it with the original loft face. The resulting points, plus optional
 * boundary points, go to the surface point-replacement or toposolid rebuild routines. Unless a
 * preview is active, a new modification state is then recorded. All inputs and outputs pass
 * through static settings objects.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes.InflationEditMode;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.Geometry.ToposolidCreation;
using ModifyTopography.Others;

namespace ModifyTopography.EditModes.MeshControlEditMode
{
    public class MeshControlLoftCreationHandler : IExternalEventHandler
    {
        public static ExternalEvent Instance;
        public string GetName() { return "Mesh Control Loft Creation External Handler"; }
        public void Execute(UIApplication uiapp)
        {
            // Each guard returns without touching the window, so a failed check leaves the UI
            // exactly as it was.
            var docChecker = DocumentChecker.Validator(uiapp);
            if (!docChecker) return;
            if (!PluginSettings.ModifyTopographyCommandIsValid) return;
            if ((null == PluginSettings.PrimaryWindow)) return;
            if (null == EditingSettings.MeshControlSettings.CurrentSketchMesh) return;

            Face newLoftFace;
            Solid newLoftSolid;
            Solid originalLoftSolid;

            // The original loft is built only when nothing is cached, so later runs reuse the same
            // face until some other code clears OriginalLoftFace.
            if (EditingSettings.MeshControlSettings.FollowInitialShape)
                if (null == EditingSettings.MeshControlSettings.OriginalLoftFace)
                    EditingSettings.MeshControlSettings.OriginalLoftFace = EditingSettings.MeshControlSettings.OriginalSketchMesh.CreateLoft(out originalLoftSolid, true);

            //Get topography bounding box
            var bboxTopoElement = new BoundingBoxXYZ();
            // If neither element is valid, the default BoundingBoxXYZ is kept and its extents
            // drive the grid height.
            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                bboxTopoElement = ModifyTopographyEntities.TopoContainer.TopographySurface.get_BoundingBox(null);
            else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                bboxTopoElement = ModifyTopographyEntities.TopoContainer.Toposolid.get_BoundingBox(null);
            // The extrusion height covers the element's full Z range plus one unit, matching the
            // one-unit drop applied to the grid lines below. For example, Min.Z 10 and Max.Z 35
            // give a height of 26, so solids based at Z 9 reach Z 35.
            var zlengthGrid = Math.Abs(bboxTopoElement.Max.Z - bboxTopoElement.Min.Z) + 1;

            //Create Grid lines
            var gridLines = new List<Autodesk.Revit.DB.Line>();
            gridLines.AddRange(EditingSettings.GridSettings.HorizontalLines);
            gridLines.AddRange(EditingSettings.GridSettings.VerticalLines);
            // Lines are moved to just below the element, and the cast restores the Line type for
            // the extrusion call.
            gridLines = gridLines.Select(x => x.TranslateToZ(bboxTopoElement.Min.Z - 1)).Cast<Autodesk.Revit.DB.Line>().ToList();

            //Create Grid Solids
            EditingSettings.GridSettings.GridSolids = new List<Solid>();
            // An extrusion that throws is skipped silently, and a solid with no faces is not kept,
            // so GridSolids can be shorter than gridLines.
            for (int i = 0; i < gridLines.Count; i++)
            {
                try
                {
                    var gridSolidInstance = GeometryFunctions.ExtrudingGeometryFromCurve(gridLines[i], zlengthGrid, XYZ.BasisZ);
                    if (gridSolidInstance != null && gridSolidInstance.Faces.Cast<Face>().Any())
                        EditingSettings.GridSettings.GridSolids.Add(gridSolidInstance);
                }
                catch { }
            }

            //Get TopoElement Polycurve
            var ModifyTopographyCurrentState = ModifyTopographyStatesController.ActiveState;
            var ModifyTopographyTopoElement = ModifyTopographyCurrentState.TopoElementMT;
            // All boundary loops are flattened into one curve list, because the intersection pass
            // below does not need loop structure.
            var boundaryCurves = ModifyTopographyTopoElement.Boundaries.SelectMany(x => x.Cast<Curve>().ToList()).ToList();

            //Create Boundary Grid
            EditingSettings.GridSettings.IntersectionBoundaryAndGrid = new List<XYZ>();

            // The bag is filled sequentially in the loop below and is then deduplicated into a
            // plain list.
            var intersectionBoundaryAndGridBag = new ConcurrentBag<XYZ>();
            // Boundary curves are checked one by one on this thread, as the host's geometry API
            // is single threaded.
            for (int i = 0; i < boundaryCurves.Count; i++)
            {
                foreach (var currentSolid in EditingSettings.GridSettings.GridSolids)
                {
                    // Only the first face of each grid solid is tested against the boundary curve.
                    var x = currentSolid.Faces.Cast<Face>().FirstOrDefault();
                    var result1 = x.Intersect(boundaryCurves[i], out IntersectionResultArray ircv);
                    // Only an Overlap result contributes points, and every intersection point in
                    // the array is kept.
                    if (result1.Equals(SetComparisonResult.Overlap))
                    {
                        foreach (var item in ircv.Cast<IntersectionResult>().Select(x => x.XYZPoint))
                        {
                            intersectionBoundaryAndGridBag.Add(item);
                        }
                    }
                }
            }

            // Duplicate crossings are removed first by full XYZ and then by XY, at a precision
            // argument of 3.
            EditingSettings.GridSettings.IntersectionBoundaryAndGrid = intersectionBoundaryAndGridBag.DistinctXYZ(3).DistinctXY(3);
            //Create the new loft representing the Mesh Control extending its faces infinitely over the solid grid
            newLoftFace = EditingSettings.MeshControlSettings.CurrentSketchMesh.CreateLoft(out newLoftSolid, false);
            // With no new loft, the window is re-enabled and nothing is modified; the grid solids
            // and boundary crossings stored above remain set.
            if (newLoftFace == null)
            {
                PluginSettings.PrimaryWindow.IsEnabled = true;
                return;
            }

            var gridPointInstances = new List<GridPointInstance>();

            // The group wraps the view changes, so the later rollback restores the temporary
            // view's section and crop boxes, which are turned off here so they cannot hide the
            // topography from the ray casts.
            using (TransactionGroup t1 = new(GlobalSettings.Document))
            {
                t1.Start("Modify Topography Command");
                using (Transaction trans = new(GlobalSettings.Document))
                {
                    trans.Start("Reset section box");
                    PluginSettings.TempView3D.IsSectionBoxActive = false;
                    PluginSettings.TempView3D.CropBoxActive = false;
                    trans.Commit();
                }

                // Create a reference intersector.
                var topoid = ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true ? new List<ElementId>() { ModifyTopographyEntities.TopoContainer.TopographySurface.Id } :
                             new List<ElementId>() { ModifyTopographyEntities.TopoContainer.Toposolid.Id };
                // The intersector targets only the topography element's mesh as seen in the
                // temporary 3D view.
                var referenceIntersector = new ReferenceIntersector(topoid, FindReferenceTarget.Mesh, PluginSettings.TempView3D);


                // Each grid vertex is raised to ExtremeElevation and cast straight down. Vertices
                // that miss the topography are dropped, so the list can be shorter than
                // GridVertices.
                EditingSettings.GridSettings.GridVertices.Select(x => referenceIntersector.FindNearest(x.Flat(EditingSettings.GridSettings.ExtremeElevation), XYZ.BasisZ.Negate())).
                                                          Where(x => x != null).Select(x => x.GetReference().GlobalPoint).ToList().ForEach(x => gridPointInstances.Add(new GridPointInstance { TopographyPoint = x }));

                // Rolling back discards the view changes, while the hit points already collected
                // are kept in gridPointInstances.
                t1.RollBack();
            }

            for (int i = 0; i < gridPointInstances.Count; i++)
            {
                // An unbound vertical line through the point's XY hits the loft face at any
                // height, so the starting Z does not matter.
                var line = Line.CreateUnbound(gridPointInstances[i].TopographyPoint.Flat(-EditingSettings.GridSettings.ExtremeElevation), XYZ.BasisZ);
                // Only the first intersection is used. An exception or a miss leaves NewFacePoint
                // null, which later excludes this point.
                try { if (newLoftFace.Intersect(line, out IntersectionResultArray ircv).Equals(SetComparisonResult.Overlap)) gridPointInstances[i].NewFacePoint = ircv[0].XYZPoint; }
                catch { }
                if (null != gridPointInstances[i].NewFacePoint)
                {
                    // Without shape following, the point lands directly on the new loft face.
                    gridPointInstances[i].FinishPoint = gridPointInstances[i].NewFacePoint;
                    if (EditingSettings.MeshControlSettings.FollowInitialShape)
                    {
                        try { if (EditingSettings.MeshControlSettings.OriginalLoftFace.Intersect(line, out IntersectionResultArray ircv).Equals(SetComparisonResult.Overlap)) gridPointInstances[i].OriginalFacePoint = ircv[0].XYZPoint; }
                        catch { }
                        if (null != gridPointInstances[i].OriginalFacePoint)
                        {
                            // The original-face offset from the topography is added above the new
                            // face, scaled by that offset's length divided by the distance between
                            // the two faces, with the ratio capped at 1. For example, topo Z 0,
                            // original Z 2 and new Z 6 give a ratio of 2/4 = 0.5 and a finish of Z
                            // 7. A new Z of 3 gives a ratio of 2, which is capped to 1, for a
                            // finish of Z 5.
                            var vectorOriginalFace = gridPointInstances[i].OriginalFacePoint.Subtract(gridPointInstances[i].TopographyPoint);
                            var vectorNewFace = gridPointInstances[i].NewFacePoint.Subtract(gridPointInstances[i].OriginalFacePoint);
                            // A zero-length vectorNewFace (new and original faces meet at this
                            // point) makes the division infinite, or NaN when vectorOriginalFace
                            // is zero too; the clamp below turns either into 1.
                            var lengthRatio = vectorOriginalFace.GetLength() / vectorNewFace.GetLength();
                            lengthRatio = lengthRatio > 1 || double.IsNaN(lengthRatio) ? 1 : lengthRatio;
                            gridPointInstances[i].FinishPoint = gridPointInstances[i].NewFacePoint + (vectorOriginalFace * lengthRatio);
                        }
                    }
                }

            }

            // Points that never hit the new loft are discarded before the point list is built.
            gridPointInstances = gridPointInstances.Where(x => x.FinishPoint != null).ToList();
            var newPoints = gridPointInstances.Select(x => x.FinishPoint).ToList();

            // Boundary points are projected onto the new loft only, without the original-face
            // blending used for grid points.
            if (EditingSettings.MeshControlSettings.BoundaryPoints)
            {
                // The grid/boundary crossings are merged with the element's boundary vertices
                // before projection.
                var boundaryPoints = EditingSettings.GridSettings.IntersectionBoundaryAndGrid.Copy().ToList();
                boundaryPoints.AddRange(Inflation.GetBoundaryVertices());

                for (int i = 0; i < boundaryPoints.Count; i++)
                {
                    var line = Line.CreateUnbound(boundaryPoints[i].Flat(-EditingSettings.GridSettings.ExtremeElevation), XYZ.BasisZ);
                    try
                    {
                        if (newLoftFace.Intersect(line, out IntersectionResultArray ircv).Equals(SetComparisonResult.Overlap))
                            newPoints.Add(ircv[0].XYZPoint);
                    }
                    catch { }
                }
            }

            // A second deduplication removes overlaps between grid points and boundary points.
            newPoints = (newPoints.DistinctXYZ(3)).DistinctXY(3);

            // An editable surface and a non-editable surface use different replacement routines. A
            // toposolid is rebuilt instead, with an empty second point list and isFinish false.
            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
            {
                if (ModifyTopographyEntities.TopoContainer.TopographySurface.ArePointsEditable)
                    TopographyFunctions.ReplaceInteriorPoints(ModifyTopographyEntities.TopoContainer.TopographySurface, newPoints, true);
                else
                    NonNativeTopographyFunctions.ReplaceInteriorPoints(ModifyTopographyEntities.TopoContainer.TopographySurface, newPoints);
            }
            else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                ToposolidRebuilder.RebuildingToposolid(newPoints, new List<XYZ>(), null, isFinish: false);

            // The UI is re-enabled whether or not the element was changed, and a failure to
            // restore the selection is ignored.
            PluginSettings.PrimaryWindow.stackPanelApplyChanges.IsEnabled = true;
            PluginSettings.PrimaryWindow.IsEnabled = true;
            try { GlobalSettings.UIdocument.Selection.SetElementIds(new List<ElementId>() { EditingSettings.MeshControlSettings.SelectedElementId }); }
            catch { }


            //Create a new modification state
            if (!PluginSettings.IsShowPreviewClicked)
            {
                // A completed run is stored as a new state, so pending changes are cleared. In
                // preview mode the else branch marks mesh-control changes as present instead.
                ModifyTopographyStatesController.Changes = Changes.Absent;
                TopoElementMT newState = null;
                if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                    newState = new TopographySurfaceMT(ModifyTopographyEntities.TopoContainer.TopographySurface);
                else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                    newState = new ToposolidMT(ModifyTopographyEntities.TopoContainer.Toposolid);

                // If neither element is valid at this point, the state is created with a null
                // element.
                var newModificationState = new ModifyTopographyState(EditMode.MeshControl, newState);
                ModifyTopographyStatesController.Add(newModificationState);
                // The window is disabled while the edit-mode visuals reset to None, then enabled
                // again.
                PluginSettings.PrimaryWindow.IsEnabled = false;
                EditModeManager.ChangeVisualForCurrentEditMode(EditMode.None, false);
                PluginSettings.PrimaryWindow.IsEnabled = true;
            }

            else ModifyTopographyStatesController.Changes = Changes.MeshControlPresent;
        }
    }

    /// <summary>
    /// Holds one grid vertex through the pipeline: its hit on the topography, its hits on the
    /// original and new loft faces, and the chosen result. A null FinishPoint means the vertex is
    /// dropped.
    /// </summary>
    public class GridPointInstance
    {
        public XYZ TopographyPoint = null;
        public XYZ OriginalFacePoint = null;
        public XYZ NewFacePoint = null;
        public XYZ FinishPoint = null;
    }
}
