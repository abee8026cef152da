using RentaVex;

using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;

using static System.Math;

namespace PasteRailing.Geometry
{
    internal static class CurveFunctions
    {
        public static List<Curve> EllipseToArcs(Curve ellipse)
        {
            List<Curve> result;
            // Sample points at regular parameter steps along the ellipse
            var points = new List<XYZ>();
            // Steps of 1/8 of the normalized range give 8 samples, plus a ninth at 1 only if the
            // accumulated sum doesn't overshoot it.
            for (double t = 0; t <= 1; t += 1.0 / 8)
                points.Add(ellipse.Evaluate(t, normalized: true));

            // Fit arcs through the sampled points
            var curveLoops = new RentaVex.RentaVex(PI / 2, 4).ToCurveLoop(points, false);
            // Copies the fitted curves into a new list that the caller owns.
            result = curveLoops.ToList();

            return result;
        }
    }
}
