/*
 * Holds one curve of a drawn alignment with its control points, a curve type that defaults to a
 * line, and three separate guide-line collections: full lines, preview lines and points used as
 * part of the path.
 */
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Enums;
using System;
using System.Collections.Generic;

namespace AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer
{
    public class ControlledCurve
    {
        /// <summary>
        /// Leaves Guid empty; only the two-argument constructor assigns a new one.
        /// </summary>
        public ControlledCurve() { }

        public ControlledCurve(List<DrawingPoint> controlPoints, Curve curve)
        {
            Guid = Guid.NewGuid();
            Curve = curve;
            ControlPoints = controlPoints;
        }

        public Guid Guid { get; set; }

        public CurveType CurveType { get; set; } = CurveType.Line;

        public Curve Curve { get; set; }
        public List<DrawingPoint> ControlPoints { get; set; } = new List<DrawingPoint>();
        public List<Line> FullGuideLines { get; set; } = new List<Line>();
        public List<Line> GuideLinesAsPreview { get; set; } = new List<Line>();
        public List<XYZ> PointsGuideLinesAsPartOfPath { get; set; } = new List<XYZ>();
    }
}
