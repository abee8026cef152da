using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.SketchMesh;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;

namespace ModifyTopography.Builders
{
    /// <summary>
    /// Builds the edit grid over the terrain: a square grid of GridSize cells turned by the grid
    /// rotation, kept where it lies over the terrain's plan box and inside the selection region
    /// (outside it when the region is inverted). Its lines, vertices and directions go into
    /// GridSettings, at ExtremeElevation (above the terrain's highest and below its lowest point
    /// when negated), and are drawn as model lines when asked.
    /// </summary>
    internal static class GridBuilder
    {
        /// <summary>
        /// Set when the terrain changed, so the next CreateGrid measures it again.
        /// </summary>
        public static bool IsGridUpdated = true;

        private static BoundingBoxXYZ _terrainBox;
        // The drawn grid: its sketch plane and model lines.
        private static readonly List<ElementId> _gridCurveIds = new List<ElementId>();

        public static void CreateGrid(bool drawGrid = true)
        {
            RemoveGrid();

            Element terrain = TopoContainer.TopographySurface?.IsValidObject == true
                ? TopoContainer.TopographySurface
                : TopoContainer.Toposolid;
            if (terrain == null)
                return;

            if (IsGridUpdated || _terrainBox == null)
            {
                _terrainBox = terrain.get_BoundingBox(null);
                EditingSettings.GridSettings.ExtremeElevation =
                    Math.Max(Math.Abs(_terrainBox.Max.Z), Math.Abs(_terrainBox.Min.Z)) + 1;
                IsGridUpdated = false;
            }

            BuildGrid(_terrainBox);

            if (drawGrid)
                DrawGrid(GlobalSettings.Document);
        }

        /// <summary>
        /// Fills GridSettings with the grid over the given plan box.
        /// </summary>
        public static void BuildGrid(BoundingBoxXYZ terrainBox)
        {
            double step = EditingSettings.GridSettings.GridSize;
            double elevation = EditingSettings.GridSettings.ExtremeElevation;
            double rotation = EditingSettings.GridSettings.Rotation < 0 ? 0 : EditingSettings.GridSettings.Rotation;

            var box = new BoundingBoxXYZ { Min = terrainBox.Min, Max = terrainBox.Max };
            var generator = new BoundingBoxGridGenerator(box, step, step, elevation);
            generator.Rotate(rotation);

            Func<XYZ, bool> isKept = point => IsInPlan(point, terrainBox) && IsInRegion(point);

            EditingSettings.GridSettings.GridVertices = generator.Vertices.Where(isKept).ToList();
            EditingSettings.GridSettings.VerticalLines = KeptSegments(generator.VerticalLines, step, isKept);
            EditingSettings.GridSettings.HorizontalLines = KeptSegments(generator.HorizontalLines, step, isKept);
            EditingSettings.GridSettings.HorizontalDirection = generator.LengthDirection;
            EditingSettings.GridSettings.VerticalDirection = generator.WidthDirection;
        }

        /// <summary>
        /// Deletes the drawn grid lines that are still in the document.
        /// </summary>
        public static void RemoveGrid()
        {
            var doc = GlobalSettings.Document;
            if (doc == null || !_gridCurveIds.Any())
                return;

            var ids = _gridCurveIds.Where(id => doc.GetElement(id) != null).ToList();
            _gridCurveIds.Clear();
            if (!ids.Any())
                return;

            using (var transaction = new Transaction(doc, "Remove grid"))
            {
                transaction.Start();
                doc.Delete(ids);
                transaction.Commit();
            }
        }

        private static void DrawGrid(Document doc)
        {
            var lines = EditingSettings.GridSettings.HorizontalLines.Concat(EditingSettings.GridSettings.VerticalLines).ToList();
            if (doc == null || !lines.Any())
                return;

            using (var transaction = new Transaction(doc, "Create grid"))
            {
                transaction.Start();
                var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, EditingSettings.GridSettings.ExtremeElevation));
                var sketchPlane = SketchPlane.Create(doc, plane);
                foreach (var line in lines)
                    _gridCurveIds.Add(doc.Create.NewModelCurve(line, sketchPlane).Id);
                _gridCurveIds.Add(sketchPlane.Id);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Cuts each line into cells of one step and keeps the cells whose both ends are kept.
        /// </summary>
        private static List<Line> KeptSegments(List<Line> lines, double step, Func<XYZ, bool> isKept)
        {
            var result = new List<Line>();
            foreach (var line in lines)
            {
                for (double start = 0; start + step <= line.Length + 1e-9; start += step)
                {
                    XYZ a = line.Evaluate(start, false), b = line.Evaluate(Math.Min(start + step, line.Length), false);
                    if (isKept(a) && isKept(b))
                        result.Add(Line.CreateBound(a, b));
                }
            }
            return result;
        }

        private static bool IsInPlan(XYZ point, BoundingBoxXYZ box) =>
            point.X >= box.Min.X && point.X <= box.Max.X && point.Y >= box.Min.Y && point.Y <= box.Max.Y;

        private static bool IsInRegion(XYZ point)
        {
            var region = EditingSettings.GridSettings.Region;
            if (region == null || !region.Any())
                return true;
            return PolygonFunctions.PointInPolygon(point, region) != EditingSettings.GridSettings.InvertRegion;
        }
    }
}
