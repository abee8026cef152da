using System.Collections.Generic;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Entities;

namespace ModifyTopography.Common.Settings
{
    /// <summary>
    /// The tool's editing settings, one group per edit mode, shared by its window, modes and
    /// handlers. Lengths are in internal units (feet), angles in radians; -1 marks a value the
    /// window has not set yet.
    /// </summary>
    internal static class EditingSettings
    {
        /// <summary>
        /// The edit grid: its step and rotation, the selection region that limits it, and what
        /// GridBuilder last built (lines, vertices, directions, the height it was drawn at).
        /// </summary>
        public static class GridSettings
        {
            public static double GridSize = 10;
            public static double MinimunGridSize = 1;
            public static double MaximumGridSize = 100;
            public static double Rotation = -1;
            public static double ExtremeElevation;
            public static List<CurveLoop> Region;
            public static Solid RegionExtrusion;
            public static bool InvertRegion;
            public static List<Line> HorizontalLines = new List<Line>();
            public static List<Line> VerticalLines = new List<Line>();
            public static List<XYZ> GridVertices = new List<XYZ>();
            public static XYZ HorizontalDirection = XYZ.BasisX;
            public static XYZ VerticalDirection = XYZ.BasisY;
            public static List<Solid> GridSolids = new List<Solid>();
            public static List<XYZ> IntersectionBoundaryAndGrid = new List<XYZ>();
        }

        public static class SmoothingSettings
        {
            public static int Rank = 1;
            public static int MaxRank = 10;
        }

        public static class InflationSettings
        {
            public static double InflationDegree;
            public static double AngleInflation;
        }

        public static class MeshControlSettings
        {
            public static double MeshDensity = 10;
            public static double MaximumMeshDensity = 100;
            public static double GridLength;
            public static double GridWidth;
            public static bool BoundaryPoints;
            public static bool FollowInitialShape;
            public static Entities.SketchMesh.SketchMesh CurrentSketchMesh;
            public static Entities.SketchMesh.SketchMesh OriginalSketchMesh;
            public static Face OriginalLoftFace;
            public static ElementId SelectedElementId;
        }

        public static class SculpturingSettings
        {
            public static double ShapeSize = -1;
            public static double DefaultShapeSize = 10;
            public static double MinimumShapeSize = 1;
            public static double GainValue = -1;
            public static double DefaultGainValue = 1;
            public static double MinimumGainValue = 0.01;
            public static int PointDensity = 5;
            public static SculpturingOperationType OperationType = SculpturingOperationType.Gain;
            public static List<XYZ> PointsForAdding = new List<XYZ>();
            public static List<XYZ> SculpturingFlatRegion;
            public static Element PointsPreview;
            public static Element RegionPreview;
        }
    }
}
