    /*
     * Wraps Revit's Curve.Intersect so that callers get a plain list of intersection points. The
     * public IntersectEnv only forwards to the private Intersect.
     */
    using Autodesk.Revit.DB;
    using System.Collections.Generic;
    using System.Linq;


namespace ShapeByTopography.Entitites.CurveIntersectorNS
    {
        public sealed class CurveIntersector
        {
            public static IList<XYZ> IntersectEnv(Curve firstCurve, Curve secondCurve)
            {
                return Intersect(firstCurve, secondCurve);
            }

            private static IList<XYZ> Intersect(Curve firstCurve, Curve secondCurve)
            {
                IList<XYZ> rslt;

                IntersectionResultArray res = new IntersectionResultArray();

                // Only an Overlap result yields points; any other comparison result gives an empty
                // list rather than null.
                if (!firstCurve.Intersect(secondCurve, out res).Equals(SetComparisonResult.Overlap))
                {
                    rslt = new List<XYZ>();
                }
                else
                {
                    // Gathers each IntersectionResult's XYZPoint into a new list.
                    rslt = res.Cast<IntersectionResult>().Select(cb => cb.XYZPoint).ToList();
                }

                return rslt;
            }
        }
    }
