using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TreeAreaOutline.GeomUtils
{
    /// <summary>
    /// Closed loops for the planting regions.
    /// </summary>
    public static class SplineUtils
    {
        /// <summary>
        /// The closed loop through the outline's points: one closed (periodic) spline when there are
        /// more points than the spline's degree, else straight segments. Null for fewer than three
        /// points.
        /// </summary>
        public static CurveLoop GetCurveLoopForPolygonWithSplines(Document doc, List<XYZ> points, int degree)
        {
            if (points == null || points.Count < 3)
            {
                return null;
            }

            if (points.Count > degree)
            {
                return CurveLoop.Create(new List<Curve> { HermiteSpline.Create(points, true) });
            }

            return CurveLoop.Create(points.Select((p, i) => (Curve)Line.CreateBound(p, points[(i + 1) % points.Count])).ToList());
        }

        /// <summary>
        /// A small square at the origin (sides of ten short curve tolerances), for a region that
        /// only carries a type.
        /// </summary>
        public static CurveLoop CreateTempCurveLoop(Document doc, double shortCurveTolerance)
        {
            double side = 10 * shortCurveTolerance;
            var corners = new List<XYZ> { XYZ.Zero, new XYZ(side, 0, 0), new XYZ(side, side, 0), new XYZ(0, side, 0) };
            return CurveLoop.Create(corners.Select((p, i) => (Curve)Line.CreateBound(p, corners[(i + 1) % corners.Count])).ToList());
        }
    }
}
