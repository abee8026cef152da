/*
 * Wraps a curve together with the curve element it came from, if there is one. The stored curve
 * can be reversed or queried for its midpoint, its distance to a point and its intersections
 * without touching the element. Copy makes a new wrapper around the same element. Members that
 * read CurveElement, such as Id and GetConnectedIds, need an instance built from an element or
 * copied from one.
 */
using UltimateTopographyEditTool.GlobalNS;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS
{
    public class SketchCurve
    {
        public SketchCurve(CurveElement curveElement)
        {
            CurveElement = curveElement;
            Curve = curveElement.GeometryCurve;
        }


        public SketchCurve(Curve curve)
        {
            // Built from geometry alone, so no element ties this wrapper to the model.
            CurveElement = null;
            Curve = curve;
        }


        public ElementId Id => CurveElement.Id;


        public CurveElement CurveElement { get; private set; }


        public Curve Curve { get; private set; }


        public void ReverseCurve()
        {
            // Only the stored curve changes; the element's own geometry keeps its direction, so
            // the two may run opposite ways afterwards.
            Curve = Curve.CreateReversed();
        }


        public IList<ElementId> GetConnectedIds()
        {
            var locationCurve = CurveElement.Location as LocationCurve;
            // Checks both ends, 0 and 1, keeps only curve elements, then removes this element and
            // duplicates.
            return Enumerable.Range(0, 2)
                .SelectMany(i => locationCurve
                    .GetConnectedElements(i)).Where(x => x is CurveElement)
                .Select(x => x.Id)
                .Where(i => !CurveElement.Id.Equals(i)).Distinct().ToList();
        }


        public XYZ GetMidPoint()
        {
            // Midpoint in parameter space: for example, end parameters 2 and 6 give 4. On curves
            // whose parameter is not proportional to length, this need not be halfway along the
            // length.
            double middleParameter = 0.5 * (Curve.GetEndParameter(0) +
                                            Curve.GetEndParameter(1));
            return Curve.Evaluate(middleParameter, false);
        }


        public double DistanceTo(XYZ point)
        {
            return Curve.Distance(point);
        }


        public SketchCurve Copy()
        {
            // The copy keeps the current, possibly reversed, curve and the same element, so both
            // wrappers refer to one model element.
            var sketchCurve = new SketchCurve(Curve);
            sketchCurve.CurveElement = CurveElement;
            return sketchCurve;
        }


        public IEnumerable<XYZ> Intersect(Curve curve)
        {
            return CurveIntersectionExtensions.IntersectCurves(Curve, curve);
        }
    }
}
