/*
 * Flattens a Revit geometry object into a sequence of curves by dispatching on its runtime type.
 * Geometry elements and instances recurse through CollectCurves over their children, solids give
 * their edges, a curve gives itself, and polylines are thinned into straight segments. Any other
 * type gives an empty list.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CurvesCollectorNS
{
    internal class CurvesCollector : ICurvesCollector
    {
        public IEnumerable<Curve> CollectCurves(GeometryObject geometryObject)
        {
            switch (geometryObject)
            {
                case Solid solid:
                    return CollectCurvesForSolid(solid);
                case Curve curve:
                    return CollectCurvesForCurve(curve);
                case GeometryElement geomElem:
                    return CollectCurvesForGeomElem(geomElem);
                case PolyLine polyLine:
                    return CollectCurvesForPolyLine(polyLine);
                case GeometryInstance geometryInstance:
                    return CollectCurvesForGeometryInstance(geometryInstance);
                default:
                    return new List<Curve>();
            }
        }

        private IEnumerable<Curve> CollectCurvesForGeometryInstance(GeometryInstance geometryInstance)
        {
            // Uses symbol geometry, which is in the symbol's own coordinates rather than the
            // instance's placed position.
            return geometryInstance.GetSymbolGeometry().SelectMany(CollectCurves);
        }

        private IEnumerable<Curve> CollectCurvesForPolyLine(PolyLine polyLine)
        {
            return PointsToLine(polyLine.GetCoordinates());
        }

        private IList<Curve> PointsToLine(IList<XYZ> points)
        {
            Line line = null;

            var curves = new List<Curve>();

            // Samples every fourth point, starting at index 1. For example, with 10 points the
            // loop runs for i = 1 and i = 5. Polylines with fewer than six points yield no curves.
            for (int i = 1; i < points.Count - 4; i = i + 4)
            {
                var firstPoint = points[i];
                var secondPoint = GetNextPoint(i, points);
                if (secondPoint == null)
                    break;

                // Each segment starts at points[i] and ends at the next sampled point that is far
                // enough away, so consecutive segments can overlap.
                line = Line.CreateBound(firstPoint, secondPoint);

                curves.Add(line);
            }

            return curves;
        }


        private XYZ GetNextPoint(int i, IList<XYZ> points)
        {
            XYZ startPoint = points[i];

            // Scans forward in steps of four for the first point more than 0.5 internal length
            // units from the start point. It returns null if none is found, which ends the outer
            // loop.
            for (int j = i + 4; j < points.Count; j = j + 4)
            {
                var endPoint = points[j];

                if (startPoint.DistanceTo(endPoint) > 0.5)
                {
                    return endPoint;
                }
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
            // Turns each solid edge into a curve.
            return solid.Edges.Cast<Edge>().Select(s => s.AsCurve());
        }

    }
}
