using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.Common.Settings;

namespace ModifyTopography.Common.Entities.SketchMesh
{
    /// <summary>
    /// One row of the control mesh: edit points and outline segments placed along a direction line,
    /// from which a single Hermite spline is built.
    /// </summary>
    class SketchMeshRow
    {
        public MeshSegmentOrientation Orientation = MeshSegmentOrientation.Horizontal;
        public Curve Spline = null;
        public List<CurveLoop> OriginalCurveLoops = new List<CurveLoop>();
        public List<List<XYZ>> RowSegmentPoints = new List<List<XYZ>>();
        public Line DirectionLine = null;
        public List<EditPoint> InteriorEditPoints = new List<EditPoint>();
        public List<EditPoint> ExteriorEditPoints = new List<EditPoint>();
        public bool IsInternalSpline = false;
        
        // Ctor
        public SketchMeshRow(MeshSegmentOrientation orientation, List<EditPoint> editPoints, Line directionLine, List<CurveLoop> curveLoops, bool isBoundaryRow = false)
        {
            // Set parameters:
            this.Orientation = orientation;
            this.OriginalCurveLoops = curveLoops;
            this.DirectionLine = directionLine;

            // Calculate segment points:
            List<List<XYZ>> pointListGroups = new List<List<XYZ>>();
            foreach (CurveLoop curveLoop in curveLoops)
            {
                // Each curve's start point, plus the last curve's end, gives every vertex of the
                // loop once.
                List<XYZ> pointList = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
                pointList.Add(curveLoop.Last().GetEndPoint(1));

                // Points are moved onto the direction line in plan but keep their own elevation,
                // so the row stays straight in plan while following the terrain height.
                pointList = pointList
                    .Select(x => new
                    {
                        OriginalPoint = x,
                        Projection = directionLine.Project(x.Flat(directionLine.Origin.Z)).XYZPoint,
                    })
                    .Select(x => new XYZ(x.Projection.X, x.Projection.Y, x.OriginalPoint.Z))
                    .ToList();

                // Sort the points based on their parameter
                pointList = pointList.OrderBy(x => directionLine.Project(x).Parameter).ToList();

                pointListGroups.Add(pointList);
            }
            this.RowSegmentPoints = pointListGroups;

            // Interior edit points:
            this.InteriorEditPoints = editPoints
                .Where(x => x.IsInsidePoint)                                                                                      // Keep the interior points.
                .OrderBy(x => directionLine.Project(x.OriginalPoint).Parameter)                                                   // Order the points.
                .ToList();                                                                                                        // Cast into list.

            // Exterior points are only candidates; they join ExteriorEditPoints below when near a
            // segment end.
            List<EditPoint> storedExteriorPoints = editPoints.Where(x => !x.IsInsidePoint).ToList();   // Returns exterior edit points. (The first were the interiors)




            bool mustBoundaryPoints = EditingSettings.MeshControlSettings.BoundaryPoints;
            if(mustBoundaryPoints)
            {
                // Evaluate if external points are correctly included in the spline
                foreach (List<XYZ> segment in this.RowSegmentPoints)
                {
                    // A point already added for one segment end is skipped for every later end, so
                    // each exterior point appears at most once.
                    foreach (EditPoint outsideEditPoint in storedExteriorPoints)
                    {
                        // Get segment's boundaries.
                        List<XYZ> segmentsBoundaries = new List<XYZ>() { segment.First(), segment.Last() };

                        foreach (XYZ segBoundary in segmentsBoundaries)
                        {
                            // Store distance.
                            double outsideDist = segBoundary.Flat(0).DistanceTo(outsideEditPoint.OriginalPoint.Flat(0));

                            // If distance is less than the density, evaluate if the outside point is inside.
                            if (Math.Round(outsideDist, 1) <= Math.Round(EditingSettings.MeshControlSettings.MeshDensity, 1))
                            {

                                // If the outside point is contained in any of the 'this._externalPoints', do not include!
                                if (ExteriorEditPoints.Any(x => x.Id.Equals(outsideEditPoint.Id)))
                                    continue;
                                else
                                {
                                    // The exterior point takes the elevation of the segment end it
                                    // is near, for both its original and current position,
                                    // changing the shared EditPoint object.
                                    outsideEditPoint.OriginalPoint = outsideEditPoint.OriginalPoint.Flat(segBoundary.Z);
                                    outsideEditPoint.CurrentPoint = outsideEditPoint.CurrentPoint.Flat(segBoundary.Z);

                                    // The distance is less than the density && The external point is not contained: Add External point to the external list.
                                    ExteriorEditPoints.Add(outsideEditPoint);
                                }
                            }
                        }
                    }
                }

                // Re order this.ExternalPoints:
                this.ExteriorEditPoints = this.ExteriorEditPoints.OrderBy(x => directionLine.Project(x.OriginalPoint.Flat(directionLine.Origin.Z)).Parameter).ToList();
            }


            // Is Internal Spline Flag:
            this.IsInternalSpline = isBoundaryRow;

            // Rebuild Spline:
            this.RebuildSpline();
        }



        public void RebuildSpline()
        {
            // Define PointList:
            List<XYZ> pointList = new List<XYZ>();
            // Add Points:
            // ---- Segment Points:
            pointList.AddRange(InteriorEditPoints.Select(x => x.CurrentPoint).ToList());
            pointList.AddRange(ExteriorEditPoints.Select(x => x.CurrentPoint).ToList());


            // Is an active option to start/end points?
            bool mustBoundaryPoints = EditingSettings.MeshControlSettings.BoundaryPoints;
            // Without boundary points, the first and last point of every segment anchor the spline
            // instead of exterior edit points.
            if (!mustBoundaryPoints)
            {
                foreach (List<XYZ> segmentPoints in this.RowSegmentPoints)
                {
                    // Add Start Point.
                    pointList.Add(segmentPoints.First());
                    // Add End Point.
                    pointList.Add(segmentPoints.Last());
                }
            }

            // Order the points by parameter to the direction line.
            pointList = pointList.OrderBy(x => DirectionLine.Project(x).Parameter).ToList();

            // Filter the points:
            pointList = PointFunctions.GeneralPointFiltering(pointList, 0.0032808398950131233);


            // Create the segment.
            if (pointList.Count >= 2)
            {
                // If the spline cannot be built, the exception is swallowed and Spline keeps its
                // previous value, which is null on the first build.
                try
                {
                    this.Spline = HermiteSpline.Create(pointList, false);
                }
                catch { }
            }
        }
    }
}
