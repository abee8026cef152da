/*
 * Tests whether a point lies inside a closed outline in the XY plane, ignoring Z. PolygonContains
 * computes a winding number from quadrant transitions, and the overloads turn curve loops, curve
 * lists or point lists into UV vertex lists for it. The Solid overload instead tests whether a
 * vertical segment starting at the point runs inside the solid.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ModifyTopography.Geometry
{
    internal static class PolygonFunctions
    {
        /// <summary>
        /// Quadrants run counter-clockwise around p: 0 upper right, 1 upper left, 2 lower left, 3
        /// lower right. Equal coordinates fall into the left or lower side.
        /// </summary>
        private static int GetQuadrant(UV vertex, UV p)
        {
            return vertex.U > p.U ? (vertex.V > p.V ? 0 : 3) : (vertex.V > p.V ? 1 : 2);
        }

        /// <summary>
        /// Returns the U value where the line through p and q meets V = y. It is only called for
        /// diagonal jumps, where one endpoint is above p and the other is not, so p.V never equals
        /// q.V.
        /// </summary>
        private static double X_intercept(UV p, UV q, double y)
        {
            return q.U - ((q.V - y) * ((p.U - q.U) / (p.V - q.V)));
        }

        /// <summary>
        /// Turns the raw quadrant difference into signed quarter turns. A jump of ±3 is really one
        /// step across the 3/0 boundary. A diagonal jump of ±2 is flipped when the edge crosses p's
        /// horizontal line to the right of p.
        /// </summary>
        private static void AdjustDelta(ref int delta, UV vertex, UV next_vertex, UV p)
        {
            switch (delta)
            {
                case 3:
                    delta = -1;
                    break;
                case -3:
                    delta = 1;
                    break;
                case -2:
                case 2:
                    if (X_intercept(vertex, next_vertex, p.V) > p.U) delta = -delta;
                    break;
            }
        }

        public static bool PolygonContains(UV point, List<UV> polygon)
        {
            var quadrant = GetQuadrant(polygon.First(), point);
            int delta;
            var winding_number = 0;
            var N = polygon.Count;

            for (var i = 0; i < N; i++)
            {
                var vertex = polygon[i];
                var next_vertex = polygon[(i + 1 < N) ? i + 1 : 0];
                var next_quadrant = GetQuadrant(next_vertex, point);

                delta = next_quadrant - quadrant;
                AdjustDelta(ref delta, vertex, next_vertex, point);

                winding_number += delta;
                quadrant = next_quadrant;
            }

            // Example: a square around the point with vertices in quadrants 0, 1, 2, 3 gives
            // deltas 1, 1, 1 and then -3 adjusted to 1, for a total of 4. That is one full turn in
            // either direction.
            return winding_number == 4 || winding_number == -4;
        }

        public static bool PointInPolygon(XYZ point3d, List<CurveLoop> curveLoops)
        {
            var p = new UV(point3d.X, point3d.Y);

            List<XYZ> p_3d;
            List<UV> p_uv;
            bool pointInCurve;
            foreach (CurveLoop curveLoop in curveLoops)
            {
                p_3d = curveLoop
                    .SelectMany(x => x.Tessellate())
                    .ToList();
                // Consecutive curves share endpoints after tessellation. Grouping on coordinates
                // rounded to 9 decimals keeps one copy of each and keeps the first occurrence's
                // order.
                p_3d = p_3d
                    .GroupBy(x => new {
                        x = System.Math.Round(x.X, 9),
                        y = System.Math.Round(x.Y, 9),
                        z = System.Math.Round(x.Z, 9),
                    })
                    .Select(x => x.First())
                    .ToList();

                p_uv = p_3d.Select(x => new UV(x.X, x.Y)).ToList();

                pointInCurve = PolygonContains(p, p_uv);
                // Returns true as soon as any loop contains the point.
                if (pointInCurve)
                    return true;
            }
            return false;
        }

        public static bool PointInPolygon(XYZ point3d, Solid solid)
        {
            // The segment is one foot long, upward from the point, so only solid volume directly
            // above within that height counts.
            var line = Line.CreateBound(point3d, point3d + XYZ.BasisZ);
            var intersection = solid.IntersectWithCurve(line, new SolidCurveIntersectionOptions()
            {
                ResultType = SolidCurveIntersectionMode.CurveSegmentsInside
            });
            return intersection.Any();
        }

        public static bool PointInPolygon(XYZ point3d, CurveLoop curveLoop)
        {
            var p = new UV(point3d.X, point3d.Y);

            // Uses only each curve's start point, so an arc contributes a single vertex and is
            // treated as a straight chord.
            var p_3d = curveLoop
                .Select(x => x.GetEndPoint(0))
                .ToList();
            var p_uv = p_3d.Select(x => new UV(x.X, x.Y)).ToList();

            var pointInCurve = PolygonContains(p, p_uv);
            return pointInCurve;
        }

        public static bool PointInPolygon(XYZ point3d, List<Curve> curves)
        {
            var p = new UV(point3d.X, point3d.Y);

            // Assumes the curves are listed in order around the outline, because their start
            // points become consecutive polygon vertices.
            var p_3d = curves
                .Select(x => x.GetEndPoint(0))
                .ToList();
            var p_uv = p_3d.Select(x => new UV(x.X, x.Y)).ToList();

            var pointInCurve = PolygonContains(p, p_uv);
            return pointInCurve;
        }

        public static bool PointInPolygon(XYZ point3d, List<XYZ> points)
        {
            var p = new UV(point3d.X, point3d.Y);

            var p_uv = points.Select(x => new UV(x.X, x.Y)).ToList();

            var pointInCurve = PolygonContains(p, p_uv);
            return pointInCurve;
        }
    }
}
