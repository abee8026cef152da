using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Common.Modes.EditMode.Data.Trajectory
{
    /// <summary>
    /// Represents a line segment that connects control points on an alignment structure.
    /// Maintains the line between two control points and provides geometry for visualization and processing.
    /// </summary>
    public class ControlLine
    {
        /// <summary>
        /// Unique identifier for the control line.
        /// </summary>
        public System.Guid Guid { get; set; }


        /// <summary>
        /// First control point of the line.
        /// </summary>
        public ControlPoint Point0 { get; set; }


        /// <summary>
        /// Second control point of the line.
        /// </summary>
        public ControlPoint Point1 { get; set; }


        /// <summary>
        /// Revit line representing the geometric connection between the control points in 3D space.
        /// </summary>
        public Line FlatLine { get; set; }


        /// <summary>
        /// List of Revit lines that form a multi-segment polyline connecting the control points through breakpoint vertices.
        /// </summary>
        public List<Line> Lines3d { get; set; } = new List<Line>();


        /// <summary>
        /// Alignment structure to which this control line belongs and is managed.
        /// </summary>
        public AlignmentStructure AlignmentStructure;


        /// <summary>
        /// Default constructor for ControlLine.
        /// </summary>
        public ControlLine() { }


        /// <summary>
        /// Initializes a new instance of the ControlLine class with two control points.
        /// </summary>
        /// <param name="controlPoint0">The first control point of the line.</param>
        /// <param name="controlPoint1">The second control point of the line.</param>
        /// <param name="alignmentStructure">The alignment structure to which this line belongs.</param>
        public ControlLine(ControlPoint controlPoint0, ControlPoint controlPoint1, AlignmentStructure alignmentStructure)
        {
            Guid = System.Guid.NewGuid();
            AlignmentStructure = alignmentStructure;
            Point0 = controlPoint0;
            Point1 = controlPoint1;
            // Points closer than ShortCurveTolerance get no FlatLine, because Revit refuses to
            // create bound lines that are too short; callers must allow for FlatLine being null.
            if (Point0.Position.DistanceTo(Point1.Position) >= GeometrySettings.ShortCurveTolerance)
            {
                FlatLine = Line.CreateBound(Point0.Position, Point1.Position);
            }
            else
            {
                FlatLine = null;
            }
            GetVertexPointsPolyLine();
        }

        /// <summary>
        /// Creates a polyline connecting two control points by generating vertices for the breakpoints and user-added points in between.
        /// </summary>
        public void GetVertexPointsPolyLine()
        {
            // Reset first, so an invalid or deleted control point element leaves an empty polyline
            // rather than stale segments.
            Lines3d = new List<Line>();
            bool isValid = Point0 is not null &&
                            Point0.Element is not null &&
                            Point0.Element.IsValidObject &&
                            Point1 is not null &&
                            Point1.Element is not null &&
                            Point1.Element.IsValidObject;
            if (isValid)
            {
                var vertexPoints = new List<XYZ>();
                vertexPoints.Add(Point0.Element.GetPoint().Coord);
                // Assumes each control point has at least one base vertex; Last and First throw on
                // an empty list.
                vertexPoints.Add(Point0.BaseVertexPoints.Last().Position);
                // The path runs control point, its last base vertex, user vertices up to the next
                // control point's first base vertex, then that control point.
                var usedVertexPointsBetween = AlignmentStructure.GetUserVertexPointsBetweenBase(new List<VertexPoint>()
                {
                    Point0.BaseVertexPoints.Last(),
                     Point1.BaseVertexPoints.First()
                });
                vertexPoints.AddRange(usedVertexPointsBetween.Select(v => v.Position));
                vertexPoints.Add(Point1.BaseVertexPoints.First().Position);
                vertexPoints.Add(Point1.Element.GetPoint().Coord);
                // Removing near-duplicate points keeps each segment longer than the tolerance, so
                // the CreateBound calls below do not fail.
                vertexPoints = vertexPoints.DistinctByDistance(GeometrySettings.ShortCurveTolerance);
                // With fewer than two distinct points, no segment can be formed and Lines3d stays
                // empty.
                if (vertexPoints.Count >= 2)
                {
                    Lines3d = Enumerable.Range(0, vertexPoints.Count - 1)
                              .Select(i => Line.CreateBound(vertexPoints[i], vertexPoints[i + 1]))
                              .ToList();
                }
            }
            // The style is applied only while its element is still valid; otherwise the lines keep
            // their default style.
            if (AlignmentSetup.MagentaLineStyle.Item2?.IsValidObject == true)
            {
                foreach (var line in Lines3d)
                {
                    line.SetGraphicsStyleId(AlignmentSetup.MagentaLineStyle.Item2.Id);
                }
            }
        }
    }
}
