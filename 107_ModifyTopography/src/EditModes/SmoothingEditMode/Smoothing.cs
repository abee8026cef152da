using StateController = ModifyTopography.Common.Entities.StateController;
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.Geometry.ToposolidCreation;
using Plane = Autodesk.Revit.DB.Plane;

namespace ModifyTopography.EditModes.SmoothingEditMode
{
    /// <summary>
    /// Builds smoothed terrain points by slicing the surface along each horizontal grid line, then
    /// rebuilds the terrain from them.
    /// </summary>
    public static class Smoothing
    {
        /// <summary>
        /// Shows a preview of smoothing. The mesh is smoothed along curves, interpolated through a part of the underlying world points of the grid.
        /// Considers that the surface may be excavated along the cutting plane. 
        /// </summary>
        public static void ShowPreview()
        {
            //distance between splinepoints to sample the mesh at
            var step = (1.0/(EditingSettings.SmoothingSettings.MaxRank - EditingSettings.SmoothingSettings.Rank + 1));

            var meshVertices = EditingSettings.GridSettings.GridVertices;

            //exclude vertices outside region
            if (EditingSettings.GridSettings.Region != null)
                meshVertices =
                    meshVertices.Where(x =>
                        !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion).Equals(
                            EditingSettings.GridSettings.InvertRegion)).ToList();

            var finalPoints = new List<XYZ>();

            List<List<XYZ>> lists;


            // Every model change made while sampling sits inside this group and is rolled back, so
            // only the final rebuild below stays in the document.
            using (TransactionGroup tg = new TransactionGroup(GlobalSettings.Document))
            {
                tg.Start("Modify Topography Command");


                using (Transaction t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Reset section box");
                    // Section and crop boxes would hide parts of the terrain from the ray casts
                    // below, so both are switched off inside a transaction that is rolled back.
                    PluginSettings.TempView3D.IsSectionBoxActive = false;
                    PluginSettings.TempView3D.CropBoxActive = false;

                    // A valid topography surface takes priority; otherwise the toposolid is the
                    // only ray target.
                    var viableTargets = ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject ?? false
                        ? new List<ElementId>
                            {ModifyTopographyEntities.TopoContainer.TopographySurface.Id}
                        : new List<ElementId> {ModifyTopographyEntities.TopoContainer.Toposolid.Id};

                    var refIntersect = new ReferenceIntersector(viableTargets, FindReferenceTarget.Element,
                        PluginSettings.TempView3D);

                    //exclude vertices that aren't actually within the topography

                    meshVertices = meshVertices.Where(x =>
                            refIntersect.FindNearest(x.Flat(EditingSettings.GridSettings.ExtremeElevation),
                                XYZ.BasisZ.Negate()) !=
                            null)
                        .ToList();

                    t.RollBack();
                }



                //for each horizontal grid line, find mesh vertices that lie within the distance of 1mm
                lists = new List<List<XYZ>>();
                foreach (var gridLine in EditingSettings.GridSettings.HorizontalLines)
                {
                    // The 1 mm tolerance (1/304.8 ft) only matches vertices lying on this grid
                    // line, after flattening them to the line's height.
                    var currentGridVertices = meshVertices.AsParallel().Where(x =>
                            gridLine.Project(x.Flat(gridLine.GetEndPoint(0).Z)).Distance <
                            (1 / 304.8) /*1 mm*/)
                        .ToList();


                    // A grid line with no vertices left has nothing to resample.
                    if (!currentGridVertices.Any()) continue;

                    // Vertical plane through the grid line, spanned by its direction and the Z
                    // axis.
                    var cuttingPlane = Plane.CreateByOriginAndBasis(gridLine.GetEndPoint(0), gridLine.Direction, XYZ.BasisZ);

                    var profile = new List<CurveLoop>();

                    //project the underlying mesh along a plane defined by the horizontal grid line and XYZ.BasisZ.
                    //obtain all curve loops from mesh triangles that intersect the cutting plane
                    using (Transaction t = new Transaction(GlobalSettings.Document))
                    {
                        t.Start("Find profile curveloops");

                        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject ?? false)
                            profile = TopographyFunctions.SplitMeshByVerticalPlane(
                                ModifyTopographyEntities.TopoContainer.TopographySurface.GetMesh(), cuttingPlane);
                        else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject ?? false)
                            profile = ToposolidFunctions.SliceToposolid(
                                ModifyTopographyEntities.TopoContainer.Toposolid,
                                gridLine);

                        t.RollBack();
                    }

                    if (!profile.Any())
                        continue;

                    //for each profile curveloop, find the intersection with the corresponding horizontal
                    //grid line
                    foreach (var curveLoop in profile)
                    {
                        //sample points along curve loop each step
                        var sampledPoints = new List<XYZ>();
                        foreach (var c in curveLoop)
                        {
                            // Floating-point accumulation of the step can stop just short of 1.0,
                            // so the curve end may not be sampled; shared ends of neighbouring
                            // curves are removed by the filtering below.
                            for (var d = 0.0; d <= 1.0; d += step)
                                sampledPoints.Add(c.Evaluate(d, true));
                        }

                        //project the sampled points onto cuttingPlane, resulting in a horizontal
                        //line corresponding to the original cutting line, though broken in points that
                        //were part of excavated subprofiles.

                        sampledPoints = sampledPoints.Select(x => cuttingPlane.ProjectOnto(x)).ToList();

                        //filter away near-duplicates
                        sampledPoints = PointFunctions.GeneralPointFiltering(sampledPoints, 1 / 304.8);
                        // Tolerance is a tenth of the grid size, converted from millimetres to
                        // feet; for example a 1000 mm grid gives about 0.33 ft.
                        var filterDistance = (EditingSettings.GridSettings.GridSize / 10d) / 304.8;
                        
                        sampledPoints = PointFunctions.GeneralPointFiltering(sampledPoints, filterDistance);

                        // A spline needs at least two distinct points.
                        if (sampledPoints.Count < 2)
                            continue;
                        
                        //interpolate through sampled points
                        Curve spline = null;
                        try
                        {
                            // Unit weights for every point; a failed creation leaves spline null
                            // and the loop is skipped.
                            spline = NurbSpline.CreateCurve(sampledPoints,
                                sampledPoints.Select(x => 1.0).ToList());
                        }
                        catch (Exception)
                        {
                        }


                        //for each world vertice, take the first intersection of a vertical line with the spline
                        if (spline == null)
                        {
                            continue;
                        }

                        var newPointsBag = new ConcurrentBag<XYZ>();
                        // The lines are made and intersected one by one on this thread, as the
                        // host's geometry API is single threaded; points are sorted again further
                        // down.
                        for (int i = 0; i < currentGridVertices.Count; i++)
                        {
                            // Vertical line through the vertex, unbounded so it meets the spline
                            // at any height.
                            var line = Line.CreateUnbound(
                                currentGridVertices[i].Flat(-EditingSettings.GridSettings.ExtremeElevation), XYZ.BasisZ);

                            var intersectionResult = line.UniversalIntersect(spline, out var results);

                            if (intersectionResult.Equals(SetComparisonResult.Overlap))
                            {
                                var intersectionList = results.Cast<IntersectionResult>().ToList();
                                // Only the first intersection is kept, so where the spline folds
                                // over a vertex only one height is used.
                                newPointsBag.Add(intersectionList.First().XYZPoint);
                            }
                        }

                        if (newPointsBag.Any())
                            lists.Add(newPointsBag.ToList());
                    }
                }

                finalPoints = lists.SelectMany(x => x.ToList()).ToList();

                tg.RollBack();
            }

            //Order pointlist logically.
            var horizontalDirectionLine = Line.CreateUnbound(XYZ.Zero, EditingSettings.GridSettings.HorizontalDirection);
            var verticalDirectionLine = Line.CreateUnbound(XYZ.Zero, EditingSettings.GridSettings.VerticalDirection);
            // Sorting along the horizontal, then the vertical grid direction, gives a stable order
            // that the parallel collection does not provide.
            finalPoints = finalPoints.OrderBy(x => horizontalDirectionLine.Project(x).Parameter)
                .ThenBy(x => verticalDirectionLine.Project(x).Parameter).ToList();



            //filter away near-duplicates
            finalPoints = finalPoints.DistinctXYZ().DistinctXY();

            if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject ?? false)
            {
                // Surfaces whose points are not editable go through a separate replacement path.
                if (!ModifyTopographyEntities.TopoContainer.TopographySurface.ArePointsEditable)
                    NonNativeTopographyFunctions.ReplaceInteriorPoints(
                        ModifyTopographyEntities.TopoContainer.TopographySurface, finalPoints);
                else
                {
                    TopographyFunctions.ReplaceInteriorPoints(
                        ModifyTopographyEntities.TopoContainer.TopographySurface, finalPoints);

                    // A failure while restoring boundary points is ignored so that the interior
                    // replacement is kept.
                    try
                    {
                        TopographyFunctions.ResetBoundaryPoints(StateController.ModifyTopographyStatesController
                            .ActiveState.TopoElementMT.BoundaryPoints);
                    }
                    catch
                    {
                        //ignored
                    }
                }
            }
            else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject ?? false)
                ToposolidRebuilder.RebuildingToposolid(finalPoints, new List<XYZ>());
        }
    }
}
