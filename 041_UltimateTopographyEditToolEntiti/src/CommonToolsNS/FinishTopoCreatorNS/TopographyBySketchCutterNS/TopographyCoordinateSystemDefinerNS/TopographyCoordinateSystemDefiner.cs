/*
 * Builds a TopographyCoordinateSystem from a topography surface's points, each tagged with its
 * index in GetPoints order. The origin is the first point. The X-axis point is the first point
 * farther than MinDistance from the origin in plan. The Y-axis point is chosen from the remaining
 * points as the one whose plan direction from the origin is closest to perpendicular to the X
 * direction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS
{
    internal class TopographyCoordinateSystemDefiner : ITopographyCoordinateSystemDefiner
    {
        public TopographyCoordinateSystem Get(TopographySurface topo)
        {
            var points = GetAllPoints(topo);
            var origin = points.FirstOrDefault();
            var xAxisSketchPoint = GetXAxisSketchPoint(origin, points);
            // The origin and the X-axis point are excluded so that neither can be picked as the
            // Y-axis point.
            var yAxisSketchPoint = GetYAxisSketchPoint(origin, xAxisSketchPoint,  points.Except(new List<PointWithIndex>
            {
                origin,
                xAxisSketchPoint,
            }).ToList());

            return new TopographyCoordinateSystem(origin, xAxisSketchPoint, yAxisSketchPoint);
        }

        private PointWithIndex GetXAxisSketchPoint(PointWithIndex origin, IList<PointWithIndex> allSketchPoints)
        {
            return allSketchPoints.FirstOrDefault(x =>
                x.FlatPoint.DistanceTo(origin.FlatPoint) > TopoPointsSelectionFilter.MinDistance);
        }
        
        /// <summary>
        /// Candidates must be farther than MinDistance from both axis points. They are then ranked
        /// by the absolute cosine to the X direction. For example, with origin (0,0) and X point
        /// (10,0), a candidate at (5,5) scores 0.707 and one at (0,3) scores 0, so (0,3) wins.
        /// Taking the absolute value makes both sides of the X axis rank equally, and because the
        /// ordering is stable, ties keep the original point order.
        /// </summary>
        private PointWithIndex GetYAxisSketchPoint(PointWithIndex origin, PointWithIndex xAxisSketchPoint, IList<PointWithIndex> points)
        {
            var firstDirection = (xAxisSketchPoint.FlatPoint - origin.FlatPoint).Normalize();
            return points.Where(x => 
                    x.FlatPoint.DistanceTo(origin.FlatPoint) > TopoPointsSelectionFilter.MinDistance &&
                    x.FlatPoint.DistanceTo(xAxisSketchPoint.FlatPoint) > TopoPointsSelectionFilter.MinDistance)
                .OrderBy(x => System.Math.Abs(firstDirection.DotProduct((x.FlatPoint - origin.FlatPoint).Normalize())))
                .FirstOrDefault();
        }

        private IList<PointWithIndex> GetAllPoints(TopographySurface topo)
        {
            var points = topo.GetPoints();
            // The index recorded is the point's position in the GetPoints result.
            return points.Select((s, index) => 
                    new PointWithIndex(s, index))
                .ToList();
        }
        
    }
}
