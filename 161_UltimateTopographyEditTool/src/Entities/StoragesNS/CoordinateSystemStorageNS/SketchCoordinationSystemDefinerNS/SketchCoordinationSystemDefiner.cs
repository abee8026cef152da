/*
 * Builds a sketch coordinate system from Revit curve elements by sampling points along each curve
 * at the given elevation. Create gathers all samples in curve order and takes the first as the
 * origin. The first sample farther than the tolerance from it becomes the x-axis point. Among the
 * remaining samples, the one whose direction from the origin is closest to perpendicular to the x
 * axis becomes the y-axis point. These three points and the first curve's document form the
 * SketchCoordinationSystem.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS
{
    internal class SketchCoordinationSystemDefiner :
        ISketchCoordinationSystemDefiner
    {
        public SketchCoordinationSystem Create(
            IList<CurveElement> curveElements,
            double elevation)
        {
            // An empty list yields null instead of a coordinate system.
            if (!curveElements.Any())
            {
                return null;
            }

            var document = curveElements.First().Document;
            IList<SketchCoordinationPoint> allSketchPoints = GetAllSketchPoints(curveElements, elevation);

            SketchCoordinationPoint origin = allSketchPoints.FirstOrDefault();
            SketchCoordinationPoint xAxisSketchPoint = GetXAxisSketchPoint(origin, allSketchPoints);
            // Origin and x-axis point are removed by equality before the y search, and the
            // distance filter there also drops samples lying on either of them.
            SketchCoordinationPoint yAxisSketchPoint = GetYAxisSketchPoint(origin, xAxisSketchPoint,
                allSketchPoints.Except(new List<SketchCoordinationPoint> { origin, xAxisSketchPoint }).ToList());

            return new SketchCoordinationSystem(document, origin, xAxisSketchPoint, yAxisSketchPoint);
        }

        private SketchCoordinationPoint GetYAxisSketchPoint(
            SketchCoordinationPoint origin,
            SketchCoordinationPoint xAxisSketchPoint,
            IList<SketchCoordinationPoint> points)
        {
            XYZ firstDirection = (xAxisSketchPoint.Point - origin.Point).Normalize();
            return points
                .Where(x =>
                    x.Point.DistanceTo(origin.Point) > PointComparerConstants.BetweenPointsTolerance
                    && x.Point.DistanceTo(xAxisSketchPoint.Point) > PointComparerConstants.BetweenPointsTolerance)
                .OrderBy(x => System.Math.Abs(firstDirection.DotProduct((x.Point - origin.Point).Normalize())))
                .FirstOrDefault();
        }

        private SketchCoordinationPoint GetXAxisSketchPoint(
            SketchCoordinationPoint origin,
            IList<SketchCoordinationPoint> allSketchPoints)
        {
            // Returns null when every sample lies within the tolerance of the origin.
            return allSketchPoints.FirstOrDefault(x => 
                x.Point.DistanceTo(origin.Point) > PointComparerConstants.BetweenPointsTolerance);
        }

        private IList<SketchCoordinationPoint> GetAllSketchPoints(
            IList<CurveElement> curveElements,
            double elevation)
        {
            return curveElements
                .SelectMany(s => GetSketchCoordinationPoints(s, elevation))
                .ToList();
        }

        private IEnumerable<SketchCoordinationPoint> GetSketchCoordinationPoints(
            CurveElement curveElement,
            double elevation)
        {
            double startParameter = curveElement.GeometryCurve.GetEndParameter(0);
            double endParameter = curveElement.GeometryCurve.GetEndParameter(1);
            int partition = 1000;
            // Each curve is split into 1000 equal parameter steps, so a parameter range of 0 to 10
            // gives a step of 0.01.
            double step = (endParameter - startParameter) / partition;

            var result = new List<SketchCoordinationPoint>();
            SketchCoordinationPoint sketchPoint;

            // The loop stops before i reaches partition, so the end parameter itself is never
            // sampled.
            for (int i = 0; i < partition; i += 1)
            {
                double parameterValue = startParameter + (i * step);
                sketchPoint = new SketchCoordinationPoint(curveElement, parameterValue, elevation);
                result.Add(sketchPoint);
            }

            return result;
        }
    }
}
