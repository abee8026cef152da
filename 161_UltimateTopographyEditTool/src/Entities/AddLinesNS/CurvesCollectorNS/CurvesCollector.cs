/*
 * Flattens Revit geometry into a sequence of curves by checking the runtime type of a
 * GeometryObject. Geometry elements and instances feed each child back into CollectCurves, so
 * nesting of any depth is walked. Solids contribute their edges, curves pass through unchanged,
 * and polylines are thinned into straight line segments. Any other type yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS
{
    internal class CurvesCollector : ICurvesCollector
    {
        public IEnumerable<Curve> CollectCurves(GeometryObject geometryObject)
        {
            if (geometryObject is Solid solid)
                return CollectCurvesForSolid(solid);

            if (geometryObject is Curve curve)
                return CollectCurvesForCurve(curve);

            if (geometryObject is GeometryElement geomElem)
                return CollectCurvesForGeomElem(geomElem);

            if (geometryObject is PolyLine polyLine)
                return CollectCurvesForPolyLine(polyLine);

            if (geometryObject is GeometryInstance geometryInstance)
                return CollectCurvesForGeometryInstance(geometryInstance);

            return new List<Curve>();
        }

        private IEnumerable<Curve> CollectCurvesForGeometryInstance(GeometryInstance geometryInstance)
        {
            // Symbol geometry is in the symbol's own coordinate space, so these curves are not
            // moved by the instance's transform.
            return geometryInstance.GetSymbolGeometry().SelectMany(CollectCurves);
        }

        private IEnumerable<Curve> CollectCurvesForPolyLine(PolyLine polyLine)
        {
            return PointsToLine(polyLine.GetCoordinates());
        }

        private IList<Curve> PointsToLine(IList<XYZ> points)
        {
            var resultCurves = new List<Curve>();
            // Samples every fourth coordinate from index 1 and stops before the last four; with 10
            // points, i takes 1 and then 5.
            for (int i = 1; i < points.Count - 4; i += 4)
            {
                var currentPoint = points[i];
                var nextPoint = GetNextPoint(i, points);

                // The first sample with no distant later point ends the scan, so any remaining
                // samples are dropped.
                if (nextPoint == null)
                    break;

                var curve = Line.CreateBound(currentPoint, nextPoint);
                resultCurves.Add(curve);
            }

            return resultCurves;
        }

        private XYZ GetNextPoint(int i, IList<XYZ> points)
        {
            var point = points[i];
            // Walks forward in steps of four and returns the first point more than 5.0 units away,
            // or null if none is found.
            for (int j = i + 4; j < points.Count; j += 4)
            {
                var nextPoint = points[j];
                if (point.DistanceTo(nextPoint) > 5.0)
                    return nextPoint;
            }

            return null;
        }

        private IEnumerable<Curve> CollectCurvesForGeomElem(GeometryElement geomElem)
        {
            return geomElem.SelectMany(CollectCurves);
        }

        private IEnumerable<Curve> CollectCurvesForCurve(Curve curve)
        {
            return new List<Curve>() { curve };
        }


        private IEnumerable<Curve> CollectCurvesForSolid(Solid solid)
        {
            // Each edge of the solid becomes one curve through AsCurve.
            return solid.Edges.Cast<Edge>().Select(s => s.AsCurve());
        }
    }
}
