using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.CurveLoopMatcherNS
{
    /// <summary>
    /// Rebuilds a loop on the given points: each line's ends move to the nearest of the points, so
    /// the loop runs through them; other curves are kept, and a line whose ends meet is dropped.
    /// </summary>
    public class CurveLoopMatcher : ICurveLoopMatcher
    {
        public CurveLoop Match(CurveLoop curveLoop, IList<XYZ> points)
        {
            if (points == null || points.Count == 0)
            {
                return curveLoop;
            }

            var curves = new List<Curve>();
            foreach (var curve in curveLoop)
            {
                if (curve is not Line)
                {
                    curves.Add(curve);
                    continue;
                }

                var start = Nearest(points, curve.GetEndPoint(0));
                var end = Nearest(points, curve.GetEndPoint(1));
                if (start.DistanceTo(end) > 1e-9)
                {
                    curves.Add(Line.CreateBound(start, end));
                }
            }

            return CurveLoop.Create(curves);
        }

        private static XYZ Nearest(IList<XYZ> points, XYZ point) => points.OrderBy(p => p.DistanceTo(point)).First();
    }
}
