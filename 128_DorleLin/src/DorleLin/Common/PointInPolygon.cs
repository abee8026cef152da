using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorleLin.Common
{
    public partial class PointInPolygon
    {
        public PointInPolygon()
        {

        }
        //Check if the point is located inside a polygon defined by a 3d closed curveloop  
        public bool IsInside(XYZ point, CurveLoop curveLoop)
        {
            return IsInside(point, curveLoop.ToList());
        }

        //Check if the point is located inside a polygon defined by a 3d closed curveloop  
        public bool IsInside(XYZ point, IReadOnlyCollection<Curve> curveLoop)
        {
            // Casts a ray from the point toward each loop vertex; rays that touch a boundary are
            // ignored and the first clean result decides. If all touch, the point counts as
            // inside.
            return curveLoop.Select(c => c.GetEndPoint(0)).Select(p => IsInside(point, (p - point).Normalize(), curveLoop)).Where(p => !p.Equals(Inside.Boundary)).DefaultIfEmpty(Inside.Yes).First().Equals(Inside.Yes);
        }
        private static Inside IsInside(XYZ origin, XYZ direction, IEnumerable<Curve> curveLoop)
        {
            int totalIntersections = 0;
            int levelIntersections = 0;
            XYZ reference = null;
            // 1000000 feet stands in for an endless ray.
            Line line = Line.CreateBound(origin, origin + 1000000 * direction);
            foreach (Curve curve in curveLoop)
            {
                if (curve.Intersect(line, out IntersectionResultArray iRA) == SetComparisonResult.Disjoint)
                    continue;
                if (curve.Intersect(line, out iRA) == SetComparisonResult.Overlap)
                    foreach (IntersectionResult item in iRA)
                    {
                        // Hits within 1 mm of a curve end fall on a shared vertex and are seen by
                        // both adjacent curves, so each curve counts only when its far end lies on
                        // the reference side of the ray.
                        if (Enumerable.Range(0, 2).Select(curve.GetEndPoint).Any(p => item.XYZPoint.DistanceTo(p) < 1.0 / 304.8))
                        {
                            XYZ other = item.XYZPoint.DistanceTo(curve.GetEndPoint(0)) < item.XYZPoint.DistanceTo(curve.GetEndPoint(1)) ? curve.GetEndPoint(1) : curve.GetEndPoint(0);
                            XYZ side = direction.CrossProduct(other - origin);
                            if (reference == null && !side.IsZeroLength())
                                reference = side;
                            if (reference != null && side.DotProduct(reference) > 0)
                                levelIntersections++;
                        }
                        else
                        {
                            totalIntersections++;

                        }
                    }
                else
                    return Inside.Boundary;
            }
            // Odd crossing count means inside; a vertex adds one crossing only when the ray
            // passes through it rather than touching it.
            if (((totalIntersections + levelIntersections) & 1) == 1)
                return Inside.Yes;
            return Inside.No;
        }
    }
}
