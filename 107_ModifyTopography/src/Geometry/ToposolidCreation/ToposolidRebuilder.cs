/*
 * Rebuilds a toposolid from a merged vertex list, or draws extra points onto one. CollectVertices
 * builds that list from the new or old boundary, the old interior points that the grid region
 * keeps, and the new interior points the region allows, then removes duplicates.
 * RebuildingToposolid creates the replacement element and copies the old one's data onto it. It
 * then deletes the old element, all in one transaction. While editing, it records the replacement
 * in TopoContainer. Shared state is read from EditingSettings.GridSettings and
 * TopoContainer.Toposolid.
 */
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using System.Collections.Generic;
using System.Linq;
using System;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System.Security.Principal;
using Autodesk.Revit.Exceptions;
using System.Windows;
using ModifyTopography.Geometry.Triangulation.Delaunay;
using System.Windows.Media.Media3D;
using static ModifyTopography.Common.Settings.EditingSettings;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.StaticClasses.DataCopierProviderNS;

namespace ModifyTopography.Geometry.ToposolidCreation
{
    /// <summary>
    /// Utilize this tool to create rebuild an existing ModifyTopography Toposolid
    /// </summary>
    internal static class ToposolidRebuilder
    {
        /// <summary>
        /// Main rebuilder method
        /// </summary>
        public static Element
            RebuildingToposolid(List<XYZ> newInteriorPoints, List<XYZ> newBoundaryPoints, Element toposolid = default, bool isFinish = false)
        {
            // A new toposolid through the collected vertices on the old one's sketch, type and
            // level takes the old one's data and place; while editing it carries the tool's mark
            // and becomes the edited terrain, at finish it is left unmarked.
            toposolid ??= TopoContainer.Toposolid;
            // A null or deleted element ends the call with null before any transaction starts.
            if (toposolid?.IsValidObject != true)
                return null;

            var document = toposolid.Document;
            var toposolidMT = new ToposolidMT(toposolid);
            var points = CollectVertices(newInteriorPoints, newBoundaryPoints, toposolidMT);

            Toposolid newToposolid;
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Rebuild toposolid");
                // The new element is created before copying so the copier can read the old one and
                // write to the new one. If copying fails, the failure is caught and the old
                // toposolid is still deleted.
                newToposolid = Toposolid.Create(document, toposolidMT.SketchProfile, points,
                    toposolidMT.ToposolidType.Id, toposolidMT.Level.Id);
                try
                {
                    CopySettings copySettings = CopySettings.GetEmptyCopySettings();
                    copySettings.CopyParameters = true;
                    // These two parameters are kept off the new element, which keeps the values it
                    // got from Create.
                    copySettings.ParametersNotToCopy = new List<BuiltInParameter>
                    {
                        BuiltInParameter.ELEM_REFERENCE_LEVEL_ELEVATION_PARAM,
                        BuiltInParameter.TOPO_FLAT_BODY_THICKNESS_MODIFY_BY
                    };
                    copySettings.CopyOverrideGraphicSettings = true;
                    copySettings.CopyTopoToolsStorages = true;
                    copySettings.SubstituteDataInStorages = true;
                    copySettings.MoveStorages = true;
                    // The tool's mark is never copied; whether the result carries it is decided
                    // after the commit, by isFinish.
                    copySettings.StoragesNotToCopy = new List<Guid> { Storages.Guids.MarkStorageGuid };
                    DataCopierProvider.GetInstance().SubstituteData(new Autodesk.Revit.UI.UIDocument(document).Application,
                        toposolid, newToposolid, copySettings);
                }
                catch (Exception)
                {
                }
                // Deletion comes after the copy because SubstituteData reads its data from the old
                // element.
                document.Delete(toposolid.Id);
                transaction.Commit();
            }

            if (!isFinish)
            {
                Storages.MarkStorage.SetMark(newToposolid);
                TopoContainer.Toposolid = newToposolid;
            }
            return newToposolid;
        }

        public static List<XYZ> CollectVertices(List<XYZ> newInteriorPoints, List<XYZ> newBoundaryPoints, ToposolidMT toposolidMT)
        {
            // An empty new boundary list keeps the old boundary.
            var bps = newBoundaryPoints.Any() ? newBoundaryPoints : toposolidMT.BoundaryPoints;

            var pointsTriangleVertices = new List<XYZ>();
            pointsTriangleVertices.AddRange(bps);

            // With InvertRegion false, old interior points are kept only outside the region and
            // new ones only inside it. For example, an old point inside is dropped and a new point
            // inside is kept. With InvertRegion true both tests swap. Without a region, no old
            // interior points survive.
            if (EditingSettings.GridSettings.Region != null)
            {
                var regionPoints = toposolidMT.InteriorPoints.Where(x =>
                        PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.Region).
                        Equals(EditingSettings.GridSettings.InvertRegion)).ToList();

                newInteriorPoints =
                    newInteriorPoints.Where(x => !PolygonFunctions.PointInPolygon(x, EditingSettings.GridSettings.Region)
                      .Equals(EditingSettings.GridSettings.InvertRegion)).ToList();

                pointsTriangleVertices.AddRange(regionPoints);
            }

            pointsTriangleVertices.AddRange(newInteriorPoints);

            // Duplicates are removed in two passes through the DistinctXYZ and DistinctXY
            // extensions, with 9 and 3 as their arguments.
            pointsTriangleVertices =
                pointsTriangleVertices.DistinctXYZ(9)
                .DistinctXY(3).ToList();

            return pointsTriangleVertices;
        }

        public static void InsertPoints(this Element toposolid, List<XYZ> points)
        {
            // Each point is drawn onto the toposolid's shape as a new interior vertex.
            if (toposolid is not Toposolid solid || points == null || !points.Any())
                return;
            // All points are drawn in one transaction, so they form a single undoable change.
            using (var transaction = new Transaction(solid.Document))
            {
                transaction.Start("Insert points");
                var editor = solid.GetSlabShapeEditor();
                foreach (var point in points)
                    editor.DrawPoint(point);
                transaction.Commit();
            }
        }
    }
}
