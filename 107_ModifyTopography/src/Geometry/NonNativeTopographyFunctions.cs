/*
 * Rebuilds Revit topography surfaces from point sets and saved meshes, and puts the result in
 * ModifyTopographyEntities.TopoContainer. AddPoints merges new points with the current surface's
 * points and hands the merged set to ReplaceInteriorPoints. ReplaceInteriorPoints triangulates the
 * set with Delaunator, creates a new surface, copies parameters, graphic overrides and storages
 * from the old surface onto it, and deletes the old one. The two Load methods run the same copy,
 * delete and nudge sequence, but they build the surface from a saved TopographySurfaceMT's points
 * and facets. Each step commits in its own transaction against GlobalSettings.Document, so a later
 * failure does not undo an earlier committed step.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry.Triangulation;
using ModifyTopography.Geometry.Triangulation.Delaunay;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.StaticClasses.DataCopierProviderNS;
using Autodesk.Revit.DB.Architecture;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Storages;
using ModifyTopography.Visual;
using UltimateTopographyEditTool.StaticClasses;

namespace ModifyTopography.Geometry;

/// <summary>
/// The only state these methods share is TopoContainer.TopographySurface and the settings classes.
/// CreateByNative reads neither of them.
/// </summary>
static class NonNativeTopographyFunctions
{
    /// <summary>
    /// Builds a second surface from the given surface's own triangulation. Each mesh triangle's
    /// three vertex indices become a PolymeshFacet over mesh.Vertices, so every facet indexes the
    /// same vertex list it was read from. The input surface is left in place, and null is returned
    /// if creation throws.
    /// </summary>
    public static TopographySurface CreateByNative(TopographySurface topographySurface)
    {
        var mesh = topographySurface.GetMesh();
        var meshTriangles = Enumerable.Range(0, mesh.NumTriangles).Select(i =>mesh.get_Triangle(i)).ToList();

        var polymesh = new List<PolymeshFacet>();
        foreach (var meshTriangle in meshTriangles)
        {
            var refPoints = Enumerable.Range(0,3).Select(i => (int)meshTriangle.get_Index(i)).ToList();
            var polymeshFacet = new PolymeshFacet(refPoints[0],refPoints[1],refPoints[2]);
            polymesh.Add(polymeshFacet);
        }

        TopographySurface newTopographySurface = null;
        
        try
        {
            // TopographySurface.Create changes the document and so needs an open transaction. If
            // it throws, the catch below leaves newTopographySurface null.
            using (var transaction = new Transaction(topographySurface.Document))
            {
                transaction.Start("Create uneditable topography surface");
                newTopographySurface = TopographySurface.Create(topographySurface.Document, mesh.Vertices, polymesh);
                transaction.Commit();
            }
        }
        catch (Exception e)
        {
        }

        return newTopographySurface;
    }
    /// <summary>
    /// Replaces the edited part of a surface's interior with newInteriorPoints and swaps the
    /// rebuilt surface in for the old one. The guard checks the container's surface, not the
    /// parameter. AddPoints passes the container's surface, so on that path the two are the same
    /// element.
    /// </summary>
    public static void ReplaceInteriorPoints(TopographySurface topographySurface, List<XYZ> newInteriorPoints)
    {
        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject != true) return;
        // An empty input returns before any transaction, so the surface and the statistics stay
        // unchanged.
        if (!newInteriorPoints.Any()) return;
        
        // New points are thinned here so that the region filter works on the reduced set. The
        // merged list is thinned again below, because merging can bring in further repeats.
        newInteriorPoints = newInteriorPoints.DistinctXYZ(9).DistinctXY(2);
        
        var boundaryPoints = topographySurface.GetBoundaryPoints().ToList();
        var interiorPoints = topographySurface.GetInteriorPoints().ToList();

        var xyzFromRegionPoints = new List<XYZ>();
        if (EditingSettings.GridSettings.Region != null)
        {
            // A point counts as outside the edited area when PointInPolygon equals InvertRegion.
            // With InvertRegion false, an old interior point outside RegionExtrusion (false equals
            // false) is kept unchanged, and a new point survives only if it lies inside. With
            // InvertRegion true the roles swap.
            xyzFromRegionPoints = interiorPoints.Where(x=>PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion).Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
            interiorPoints = interiorPoints.Where(x=>!PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion).Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
            newInteriorPoints = newInteriorPoints.Where(x=>!PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion).Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
        }
        
        // The result holds the kept old points, the new points and every boundary point. When no
        // Region is set, no old interior point survives, so newInteriorPoints must carry the whole
        // interior.
        var xyzResult = new List<XYZ>();
        xyzResult.AddRange(xyzFromRegionPoints);
        xyzResult.AddRange(newInteriorPoints);
        xyzResult.AddRange(boundaryPoints);
        xyzResult = xyzResult.DistinctXYZ(9).DistinctXY(2);
        
        //triangulation
        var delaunator = new Delaunator(xyzResult);
        // CreateDMesh turns the Delaunay triangulation into a mesh. Its vertices and triangles are
        // read back below into the point list and facets that TopographySurface.Create takes.
        var dMesh = MeshFunctions.CreateDMesh(delaunator, topographySurface);
        
        using (var t = new Transaction(GlobalSettings.Document))
        {
            t.Start("Create non-native topography surface");
            try
            {
                var points = dMesh.VertexIndices().Select(x => dMesh.GetVertex(x).ToXYZ()).ToList();
                var polymeshFacets = dMesh.TriangleIndices().Select(x => dMesh.GetTriangle(x)).Select(x => new PolymeshFacet(x.a, x.b, x.c)).ToList();
                // The container is assigned only if Create returns. If it throws, the container
                // keeps the surface it held before.
                ModifyTopographyEntities.TopoContainer.TopographySurface = TopographySurface.Create(GlobalSettings.Document, points, polymeshFacets);
            }
            catch (Exception e)
            {
                // On failure the transaction is rolled back and the method returns early, so the
                // old surface is neither copied from nor deleted.
                t.RollBack();
                TopographyFunctions.UpdateTopographyStatistics();
                return;
            }

            // Creation succeeded at this point, so the container holds the new surface.
            t.Commit();
        }

        using (var t = new Transaction(GlobalSettings.Document))
        {
            // Copying and deleting share one transaction, so the old element still exists while
            // SubstituteData reads from it.
            t.Start("Copy storages");

            try
            {
                var copySettings = CopySettings.GetEmptyCopySettings();
                copySettings.CopyParameters = true;
                copySettings.CopyOverrideGraphicSettings = true;
                copySettings.CopyTopoToolsStorages = true;
                copySettings.SubstituteDataInStorages = true;
                copySettings.MoveStorages = true;
                // MarkStorage data is left out of the copy. The new surface gets its own mark from
                // MarkStorage.SetMark at the end of the method.
                copySettings.StoragesNotToCopy = new List<Guid>{ModifyTopography.Storages.Guids.MarkStorageGuid};
                DataCopierProvider.GetInstance().SubstituteData(
                    new Autodesk.Revit.UI.UIDocument(
                        ModifyTopographyEntities.TopoContainer.TopographySurface.Document).Application, topographySurface,
                    ModifyTopographyEntities.TopoContainer.TopographySurface, copySettings);
            }
            catch (Exception ex)
            {
            }

            // The old surface is deleted only while it is still valid. An exception during
            // deletion is caught, and the copied data is committed regardless.
            if (topographySurface?.IsValidObject == true)
            {
                try
                {
                    GlobalSettings.Document.Delete(new List<ElementId> { topographySurface.Id });
                }
                catch
                {
                }
            }

            t.Commit();
        }

        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
        {
            try
            {
                using (var t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Fake");
                    
                    // The surface is unpinned before the two moves and pinned again after them.
                    // The raise of 1/1000 and the matching lowering, in Revit's internal feet,
                    // cancel out, so the surface ends at its original elevation.
                    ModifyTopographyEntities.TopoContainer.TopographySurface.Pinned = false;

                    GlobalSettings.Document.Regenerate();
                    
                    ElementTransformUtils.MoveElement(GlobalSettings.Document, ModifyTopographyEntities.TopoContainer.TopographySurface.Id, XYZ.BasisZ*1/1000.0);
                    ElementTransformUtils.MoveElement(GlobalSettings.Document, ModifyTopographyEntities.TopoContainer.TopographySurface.Id, XYZ.BasisZ.Negate()*1/1000.0);
                    
                    ModifyTopographyEntities.TopoContainer.TopographySurface.Pinned = true;
                    ViewChanger.SetViewsTransparent();
                    t.Commit();
                }
            }
            catch (Exception ex)
            {
            }

            // The mark is set outside the nudge transaction, and only when the container holds a
            // valid surface.
            MarkStorage.SetMark(ModifyTopographyEntities.TopoContainer.TopographySurface);
        }
        
        // Statistics are refreshed here, as on the failed creation above, so they always match the
        // surface in the container.
        TopographyFunctions.UpdateTopographyStatistics();
    }

    /// <summary>
    /// Merges newPoints into the current surface. Existing points inside SculpturingFlatRegion are
    /// dropped and the rest are kept. New points in the edited area are added, and the combined set
    /// goes to ReplaceInteriorPoints as its interior points.
    /// </summary>
    public static void AddPoints(List<XYZ> newPoints)
    {
        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject != true) return;
        if (!newPoints.Any()) return;
        newPoints = newPoints.DistinctXYZ(9).DistinctXY(3);
        
        var topoPoints = ModifyTopographyEntities.TopoContainer.TopographySurface.GetPoints().ToList();
        var topoInFlatRegion =
            topoPoints.Where(x => PolygonFunctions.PointInPolygon(x, EditingSettings.SculpturingSettings.SculpturingFlatRegion)).ToList();
        // Except removes the existing points that lie inside the flat region, so within that
        // region only new points reach the result.
        var topoTmp = topoPoints.Except(topoInFlatRegion).ToList();

        if (EditingSettings.GridSettings.Region != null)
        {
            topoInFlatRegion = topoInFlatRegion.Where(x=>!PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion).Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
            newPoints = newPoints.Where(x=>!PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.RegionExtrusion).Equals(EditingSettings.GridSettings.InvertRegion)).ToList();
        }

        // New points whose X and Y round to the same values collapse to the one with the greatest
        // Z. For example, two points at the same rounded position with Z 5 and Z 7 leave only the
        // Z 7 point.
        newPoints = newPoints.GroupBy(x => new { X = x.X.Round(), Y = x.Y.Round() }).Select(x => x.OrderByDescending(point => point.Z).First()).ToList();

        var xyzResult = new List<XYZ>();
        xyzResult.AddRange(topoTmp);
        xyzResult.AddRange(newPoints);

        // If Revit still reports points that are not distinct, the whole set, old and new, is
        // grouped again at GeometrySettings.ToleranceXY precision. Again the highest point of each
        // group is kept.
        if (!TopographySurface.ArePointsDistinct(xyzResult))
        {
            xyzResult = xyzResult.GroupBy(x => new
                {
                    x = x.X.Round(ModifyTopography.Common.Settings.GeometrySettings.ToleranceXY), 
                    y = x.Y.Round(ModifyTopography.Common.Settings.GeometrySettings.ToleranceXY)
                }).Select(x => x.OrderByDescending(point => point.Z).First())
                .ToList();
        }

        // ReplaceInteriorPoints adds the surface's boundary points itself, so xyzResult can be
        // passed as the interior set.
        if (xyzResult.Any())
            ReplaceInteriorPoints(ModifyTopographyEntities.TopoContainer.TopographySurface, xyzResult);
    }

    /// <summary>
    /// Restores a saved state. A new surface is built from topographySurfaceMT's points and facets,
    /// and data is copied onto it from oldTopographySurface, which is then deleted. The new surface
    /// is then nudged, pinned and marked. The creation step has no catch, so a failure there
    /// propagates before anything is copied or deleted.
    /// </summary>
    public static void LoadTopographySurfaceState(TopographySurfaceMT topographySurfaceMT, TopographySurface oldTopographySurface)
    {
        using (var t = new Transaction(GlobalSettings.Document))
        {
            t.Start("Create new topography surface");
            ModifyTopographyEntities.TopoContainer.TopographySurface = TopographySurface.Create(GlobalSettings.Document,
                topographySurfaceMT.Points, topographySurfaceMT.PolymeshFacets);
            t.Commit();
        }

        using (var t = new Transaction(GlobalSettings.Document))
        {
            t.Start("Copy storages");

            try
            {
                var copySettings = CopySettings.GetEmptyCopySettings();
                copySettings.CopyParameters = true;
                copySettings.CopyOverrideGraphicSettings = true;
                copySettings.CopyTopoToolsStorages = true;
                copySettings.SubstituteDataInStorages = true;
                copySettings.MoveStorages = true;
                copySettings.StoragesNotToCopy = new List<Guid>{ModifyTopography.Storages.Guids.MarkStorageGuid};
                DataCopierProvider.GetInstance().SubstituteData(
                    new Autodesk.Revit.UI.UIDocument(
                        ModifyTopographyEntities.TopoContainer.TopographySurface.Document).Application, oldTopographySurface,
                    ModifyTopographyEntities.TopoContainer.TopographySurface, copySettings);
            }
            catch (Exception ex)
            {
            }
            
            if (oldTopographySurface?.IsValidObject == true)
            {
                try
                {
                    GlobalSettings.Document.Delete(new List<ElementId> { oldTopographySurface.Id });
                }
                catch
                {
                }
            }

            t.Commit();
        }
        
        // From here the steps match the end of ReplaceInteriorPoints, except that statistics are
        // not refreshed.
        if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
        {
            try
            {
                using (var t = new Transaction(GlobalSettings.Document))
                {
                    t.Start("Fake");
                    
                    ModifyTopographyEntities.TopoContainer.TopographySurface.Pinned = false;

                    GlobalSettings.Document.Regenerate();
                    
                    ElementTransformUtils.MoveElement(GlobalSettings.Document, ModifyTopographyEntities.TopoContainer.TopographySurface.Id, XYZ.BasisZ*1/1000.0);
                    ElementTransformUtils.MoveElement(GlobalSettings.Document, ModifyTopographyEntities.TopoContainer.TopographySurface.Id, XYZ.BasisZ.Negate()*1/1000.0);
                    
                    ModifyTopographyEntities.TopoContainer.TopographySurface.Pinned = true;
                    ViewChanger.SetViewsTransparent();
                    t.Commit();
                }
            }
            catch (Exception ex)
            {
            }

            MarkStorage.SetMark(ModifyTopographyEntities.TopoContainer.TopographySurface);
        }
    }  
    /// <summary>
    /// Runs the same sequence as LoadTopographySurfaceState. When oldTopographySurface is no longer
    /// valid, it uses the element stored under OriginalTopographySurfaceId as the copy source. It
    /// does not re-pin the surface, change view transparency or set a mark. It returns the
    /// container's surface without checking that it is valid.
    /// </summary>
    public static Element FinishLoadTopographySurfaceState(TopographySurfaceMT topographySurfaceMT, TopographySurface oldTopographySurface)
     {
         using (var t = new Transaction(GlobalSettings.Document))
         {
             t.Start("Create new topography surface");
             
             ModifyTopographyEntities.TopoContainer.TopographySurface = TopographySurface.Create(GlobalSettings.Document, topographySurfaceMT.Points, topographySurfaceMT.PolymeshFacets);
             
             t.Commit();
         }

         using (var t = new Transaction(GlobalSettings.Document))
         {
             t.Start("Copy storages");

             try
             {
                 // The fallback lookup sits inside the outer try, so an exception here skips both
                 // the copy and the deletion, while the transaction still commits.
                 if (oldTopographySurface?.IsValidObject != true) oldTopographySurface = GlobalSettings.Document.GetElement(ModifyTopographyEntities.TopoContainer.OriginalTopographySurfaceId) as TopographySurface;
                 try
                 {
                     var copySettings = CopySettings.GetEmptyCopySettings();
                     copySettings.CopyParameters = true;
                     copySettings.CopyOverrideGraphicSettings = true;
                     copySettings.CopyTopoToolsStorages = true;
                     copySettings.SubstituteDataInStorages = true;
                     copySettings.MoveStorages = true;
                     copySettings.StoragesNotToCopy = new List<Guid>{ModifyTopography.Storages.Guids.MarkStorageGuid};
                     DataCopierProvider.GetInstance().SubstituteData(
                         new Autodesk.Revit.UI.UIDocument(
                             ModifyTopographyEntities.TopoContainer.TopographySurface.Document).Application,
                         oldTopographySurface,
                         ModifyTopographyEntities.TopoContainer.TopographySurface, copySettings);
                 }
                 catch (Exception e)
                 {
                 }

                 if (oldTopographySurface?.IsValidObject == true)
                 {
                     try
                     {
                         GlobalSettings.Document.Delete(new List<ElementId> { oldTopographySurface.Id });
                     }
                     catch
                     {
                     }
                 }
             }
             catch (Exception e)
             {
             }

             t.Commit();
         }

         if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
         {
             try
             {
                 using (var t = new Transaction(GlobalSettings.Document))
                 {
                     t.Start("Fake");
                    
                     ModifyTopographyEntities.TopoContainer.TopographySurface.Pinned = false;

                     GlobalSettings.Document.Regenerate();
                    
                     // The raise and the lowering cancel out. Unlike in the other methods, Pinned
                     // stays false when this transaction commits.
                     ElementTransformUtils.MoveElement(GlobalSettings.Document, ModifyTopographyEntities.TopoContainer.TopographySurface.Id, XYZ.BasisZ*1/1000.0);
                     ElementTransformUtils.MoveElement(GlobalSettings.Document, ModifyTopographyEntities.TopoContainer.TopographySurface.Id, XYZ.BasisZ.Negate()*1/1000.0);
                    
                     t.Commit();
                 }
             }
             catch (Exception ex)
             {
             }
         }

         return ModifyTopographyEntities.TopoContainer.TopographySurface;
     }
}
