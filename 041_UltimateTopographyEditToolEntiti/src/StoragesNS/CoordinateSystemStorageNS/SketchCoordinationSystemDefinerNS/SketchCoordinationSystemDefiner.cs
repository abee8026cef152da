/*
 * Builds a sketch coordinate system from model curves at a given elevation by sampling each curve
 * into points. The first sample is the origin, the first sample farther than 0.001 from it sets
 * the X axis, and the remaining sample nearest perpendicular to that axis sets the Y axis, so the
 * Y choice must come last.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DataManagerServiceNS;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS
{
    class SketchCoordinationSystemDefiner : ISketchCoordinationSystemDefiner
    {
        public SketchCoordinationSystem Create(IList<CurveElement> curveElements, double elevation)
        {
            // An empty curve list yields null instead of a coordinate system.
            if (curveElements.Any() == false)
                return null;

            var document = curveElements.First().Document;

            var allSketchPoints = GetAllSketchPoints(curveElements, elevation);
            var origin = allSketchPoints.FirstOrDefault();
            var xAxisSketchPoint = GetXAxisSketchPoint(origin, allSketchPoints);
            var yAxisSketchPoint = GetYAxisSketchPoint(origin, xAxisSketchPoint, allSketchPoints.Except(new List<SketchCoordinationPoint>(){ origin, xAxisSketchPoint }).ToList());
            
            return new SketchCoordinationSystem(document, origin, xAxisSketchPoint, yAxisSketchPoint);
        }

        private SketchCoordinationPoint GetYAxisSketchPoint(SketchCoordinationPoint origin, SketchCoordinationPoint xAxisSketchPoint, IList<SketchCoordinationPoint> points)
        {
            var firstDirection = (xAxisSketchPoint.Point - origin.Point).Normalize();

            // Points within 0.001 of either axis point are dropped, and the rest are ranked by the
            // absolute dot product of unit directions, where 0 means perpendicular. With X along
            // (1,0,0), a point at (0,2,0) scores 0 and beats (1,1,0), which scores about 0.707.
            return points.Where(x => x.Point.DistanceTo(origin.Point) > 0.001 && 
                                     x.Point.DistanceTo(xAxisSketchPoint.Point) > 0.001)
                .OrderBy(x => System.Math.Abs(firstDirection.DotProduct((x.Point - origin.Point).Normalize()))).FirstOrDefault();
        }
     
        private SketchCoordinationPoint GetXAxisSketchPoint(SketchCoordinationPoint origin, IList<SketchCoordinationPoint> allSketchPoints)
        {
            // Samples keep curve order, so this is normally the first curve's second sample.
            return allSketchPoints.FirstOrDefault(x => x.Point.DistanceTo(origin.Point) > 0.001);
        }
        
        private IList<SketchCoordinationPoint> GetAllSketchPoints(IList<CurveElement> curveElements, double elevation)
        {
            return curveElements.SelectMany(s => GetSketchCoordinationPoints(s, elevation)).ToList();
        }

        private IEnumerable<SketchCoordinationPoint> GetSketchCoordinationPoints(CurveElement curveElement, double elevation)
        {
            var startParam = curveElement.GeometryCurve.GetEndParameter(0);
            var nParts = 10;
            // Ten equal steps stop one step short of the second end, so the curve's end point is
            // never sampled: for parameters 0 to 5 the samples are 0, 0.5, …, 4.5.
            var deltaParam = (curveElement.GeometryCurve.GetEndParameter(1) - startParam) / nParts;

            var result = new List<SketchCoordinationPoint>();

            for (var i = 0; i < nParts; i += 1)
            {
                var param = startParam + i * deltaParam;

                var point  = new SketchCoordinationPoint(curveElement, param, elevation);
                result.Add(point);
            }

            return result;
        }
    }
}
