/*
 * Wraps a Revit curve, optionally backed by the model CurveElement it came from, and offers
 * geometric queries plus a lookup of model curves joined at its ends.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS
{
    public class SketchCurve
    {
        public ElementId Id => CurveElement.Id;
        
        public CurveElement CurveElement { get; private set; }
        public Curve Curve { get; private set; }

        public SketchCurve(CurveElement curveElement)
        {
            CurveElement = curveElement;
            Curve = curveElement.GeometryCurve;
        }

        /// <summary>
        /// Geometry-only instance: CurveElement stays null, so GetConnectedIds cannot be used on
        /// it.
        /// </summary>
        public SketchCurve(Curve curve)
        {
            CurveElement = null;
            Curve = curve;
        }

       

        public void ReverseCurve()
        {
            Curve = Curve.CreateReversed();
        }

        public IList<ElementId> GetConnectedIds()
        {
           // Checks both ends (indices 0 and 1) of the element's location curve, keeps only joined
           // curve elements, and drops this element and duplicates.
           var locationCurve = CurveElement.Location as LocationCurve;

           return Enumerable.Range(0, 2)
               .SelectMany(s => locationCurve.get_ElementsAtJoin(s).Cast<Element>())
               .Where(x => x is CurveElement).Select(s => s.Id)
               .Where(x => !x.Equals(Id)).Distinct().ToList();
        }

        public XYZ GetMidPoint()
        {
            // Middle of the parameter range, not of arc length: end parameters 2 and 6 give 4.
            var parameter = 0.5 * (Curve.GetEndParameter(0) + Curve.GetEndParameter(1));
            return Curve.Evaluate(parameter, false);
        }

        public double DistanceTo(XYZ point)
        {
            return Curve.Distance(point);
        }

        public SketchCurve Copy()
        {
            // The copy shares the same Curve and CurveElement objects; reversing one replaces only
            // its own Curve reference.
            return new SketchCurve(Curve)
            {
                CurveElement = CurveElement
            };
        }

        public IEnumerable<XYZ> Intersect(Curve curve)
        {
            var result = Curve.Intersect(curve, out IntersectionResultArray intersectionResultArray);

            // Any comparison result other than Overlap, such as Disjoint, yields an empty list.
            if (!result.Equals(SetComparisonResult.Overlap))
            {
                return new List<XYZ>();
            }

            return intersectionResultArray.Cast<IntersectionResult>().Select(s => s.XYZPoint).ToList();
        }
    }
}
