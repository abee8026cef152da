/*
 * Wraps a list of curves so callers can measure how close a point lies to the set.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PasteCurb.Common.DTOClasses
{
    public class SetOfCurves
    {
        private readonly IList<Curve> _curveList;
        private Dictionary<Curve, ElementId> _highliteds;

        public SetOfCurves(IList<Curve> curveList)
        {
            _curveList = curveList;
            _highliteds = new Dictionary<Curve, ElementId>();
        }

        public IList<Curve> CurveList => _curveList;

        public double MinDistance(XYZ point)
        {
            // Takes the smallest distance over all curves; an empty list makes Min throw
            // InvalidOperationException.
            return CurveList.Min(curve => curve.Distance(point));
        }

        public void Highlight()
        {
        }

        public static void Unhighlight()
        {
        }
    }
}
