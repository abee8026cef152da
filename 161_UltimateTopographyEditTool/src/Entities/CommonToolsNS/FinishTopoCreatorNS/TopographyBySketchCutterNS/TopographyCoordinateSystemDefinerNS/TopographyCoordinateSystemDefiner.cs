/*
 * Builds a coordinate system from three points of a topography surface, each tagged with its index
 * in GetPoints order. The first point is the origin. The first point lying more than
 * MinPointsDistance from the origin fixes the x axis. Among the remaining points, the one whose
 * direction from the origin is closest to perpendicular to the x axis fixes the y axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS
{
    internal class TopographyCoordinateSystemDefiner : ITopographyCoordinateSystemDefiner
    {
        private const double MinPointsDistance = 1e-6;

        public TopographyCoordinateSystem Get(TopographySurface topo)
        {
            var allTopoPoints = GetAllPoints(topo);
            var origin = allTopoPoints.FirstOrDefault();
            var xAxisSketchPoint = GetXAxisSketchPoint(origin, allTopoPoints);
            var yAxisSketchPoint = GetYAxisSketchPoint(origin, xAxisSketchPoint,
                allTopoPoints.Except(new List<PointWithIndex> { origin, xAxisSketchPoint }).ToList());
            return new TopographyCoordinateSystem(origin, xAxisSketchPoint, yAxisSketchPoint);
        }

        private PointWithIndex GetXAxisSketchPoint(PointWithIndex origin, IList<PointWithIndex> allSketchPoints)
        {
            // Coincident points are skipped so that the x direction has a nonzero length.
            return allSketchPoints.FirstOrDefault(x => x.FlatPoint.DistanceTo(origin.FlatPoint) > MinPointsDistance);
        }

        private PointWithIndex GetYAxisSketchPoint(PointWithIndex origin, PointWithIndex xAxisSketchPoint, IList<PointWithIndex> points)
        {
            var firstDirection = (xAxisSketchPoint.FlatPoint - origin.FlatPoint).Normalize();
            // Candidates are ranked by the absolute cosine of their direction with the x
            // direction. With origin (0,0) and x point (1,0), candidate (1,1) scores about 0.707
            // and (0,2) scores 0, so (0,2) is chosen.
            return points
                .Where(x => x.FlatPoint.DistanceTo(origin.FlatPoint) > MinPointsDistance
                    && x.FlatPoint.DistanceTo(xAxisSketchPoint.FlatPoint) > MinPointsDistance)
                .OrderBy(x => Math.Abs(firstDirection.DotProduct((x.FlatPoint - origin.FlatPoint).Normalize()))).FirstOrDefault();
        }

        private IList<PointWithIndex> GetAllPoints(TopographySurface topo)
        {
            var points = topo.GetPoints();
            return points.Select((s, index) => new PointWithIndex(s, index)).ToList();
        }
    }
}
