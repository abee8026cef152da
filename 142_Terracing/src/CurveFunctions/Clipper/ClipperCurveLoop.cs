using System;

namespace Terracing.CurveFunctions.Clipper
{
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Entities;
    using ClipperLib;

    /// <summary>
    ///     Wrapper around clipper lib to use Autodesk.Revit.DB curve loops.
    /// </summary>
    internal class ClipperCurveLoop
    {
        /// <summary>
        ///     Offsets this CurveLoop by the specified value.
        /// </summary>
        /// <param name="curveLoop">
        ///     The curve loop.
        ///     The items should be linked together head to tail, such that the end of
        ///     one bound curve is the beginning of the next bound curve in the loop, and
        ///     the end of the last bound curve is the beginning of the first bound curve in the loop.
        /// </param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///     The offsetted CurveLoop.
        ///     If clipper returns no polygon or the offsetted loop is open, the original CurveLoop is returned.
        /// </returns>
        public static CurveLoop Offset(CurveLoop curveLoop, double value)
        {
            // Clipper works in 2D only; every output point gets the Z of the first curve's start,
            // so the loop is treated as flat.
            double z = curveLoop.First().GetEndPoint(0).Z;
            int correctionLength = 3; // we do not want more than 3 digits after the zero
            // correctionLength 3 gives correctionRate 10^4 = 10000, so an offset of 0.5 scales to
            // 5000 and a coordinate of 1.2345 rounds to 1.235 and scales to 12350.
            long correctionRate = (long)Math.Pow(10, correctionLength + 1); // add one extra digit because clipper will remove it
            value = Math.Round(value, correctionLength);
            var scaledValue = (long)(value * correctionRate);

            List<XYZ> endPoints = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            // Both ends of every curve are gathered, so in a head-to-tail loop each vertex appears
            // twice until DistinctPoints merges them.
            endPoints.AddRange(curveLoop.Select(x => x.GetEndPoint(1)).ToList());

            endPoints = CurveFunctions.DistinctPoints(endPoints); // Distinct points too
            List<IntPoint> points = new List<IntPoint>();

            foreach (XYZ point in endPoints)
            {
                // Rounding before scaling keeps floating noise out of the long value; the cast
                // truncates toward zero.
                var x = (long) (Math.Round(point.X, correctionLength) * correctionRate);
                var y = (long) (Math.Round(point.Y, correctionLength) * correctionRate);
                var intPoint = new IntPoint(x, y);
                points.Add(intPoint);
            }

            List<List<IntPoint>> polys = new List<List<IntPoint>>(1);
            polys.Add(new List<IntPoint>(points.Count));
            polys[0].AddRange(points);

            // Only the first polygon Clipper returns is used, so an offset that splits the outline
            // keeps just one piece. Square joins cut sharp corners off instead of extending them.
            List<IntPoint> offsettedPoints =
                Clipper.OffsetPolygons(polys, scaledValue, ClipperLib.JoinType.jtSquare).FirstOrDefault();

            // With no polygon back, for example when an inward offset consumes the whole shape,
            // the input loop is returned unchanged.
            if (offsettedPoints != null)
            {
                // return from clipper curve loop
                List<XYZ> xyzPoints = new List<XYZ>();
                for (int i = 0; i < offsettedPoints.Count; i++)
                {
                    // The cast to double before dividing keeps the fraction that long division
                    // would drop.
                    double xPoint = (double)offsettedPoints[i].X / correctionRate;
                    double yPoint = (double)offsettedPoints[i].Y / correctionRate;
                    var newPoint = new XYZ(xPoint, yPoint, z);
                    xyzPoints.Add(newPoint);
                }

                int index1 = 0;
                // Walks the closed ring, wrapping from last to first, and drops the next vertex
                // while that edge is shorter than ShortCurveTolerance. index1 advances only past a
                // long-enough edge, so a run of short edges collapses into one vertex before
                // Line.CreateBound sees it.
                while (index1 < xyzPoints.Count)
                {
                    int index2 = index1.Equals(xyzPoints.Count - 1) ? 0 : index1 + 1;

                    double distance = xyzPoints[index1].DistanceTo(xyzPoints[index2]);
                    if (distance >= GlobalVars.ShortCurveTolerance)
                        index1++;
                    else
                        xyzPoints.RemoveAt(index2);
                }

                // create the revit curve loop
                var revitCurveLoop = new CurveLoop();
                // The last point links back to the first to close the ring.
                for (int i = 0; i < xyzPoints.Count; i++)
                {
                    int index = i.Equals(xyzPoints.Count - 1) ? 0 : i + 1;
                    Curve line = Line.CreateBound(xyzPoints[i], xyzPoints[index]);
                    revitCurveLoop.Append(line);
                }

                // An open rebuilt loop is discarded and the original loop is returned.
                if (!revitCurveLoop.IsOpen())
                {
                    curveLoop = revitCurveLoop;
                }
            }

            return curveLoop;
        }

        /// <summary>
        ///     Remove redundant vertices from self-intersecting curve loops.
        /// </summary>
        /// <param name="curveLoop">
        ///     The curve loop.
        ///     The items should be linked together head to tail, such that the end of
        ///     one bound curve is the beginning of the next bound curve in the loop, and
        ///     the end of the last bound curve is the beginning of the first bound curve in the loop.
        /// </param>
        /// <returns>
        ///     A collection of simplified <see cref="CurveLoop" />.
        /// </returns>
        public static List<CurveLoop> SimplifyPolygon(CurveLoop curveLoop)
        {
            // A null input gives a list holding one null element, not an empty list.
            if (curveLoop == null)
                return new List<CurveLoop>() { curveLoop };

            double z = curveLoop.First().GetEndPoint(0).Z;
            // The finer scale here is 10^9 with rounding to 8 digits, e.g. 12.345678901 becomes
            // 12.34567890 and then 12345678900. The (int) cast of the scale only holds while
            // correctionLength stays at 9 or lower.
            int correctionLength = 9;
            int roundLength = correctionLength - 1;
            double correctionRate = (int)Math.Pow(10, correctionLength);

            // Only start points are taken; in a head-to-tail loop they already cover every vertex
            // once.
            List<XYZ> endPoints = curveLoop.Select(x => x.GetEndPoint(0)).ToList();
            endPoints = CurveFunctions.DistinctPoints(endPoints); // Distinct points too
            List<IntPoint> points = new List<IntPoint>();

            foreach (XYZ point in endPoints)
            {
                double round1 = Math.Round(point.X, roundLength);
                double round2 = Math.Round(point.Y, roundLength);

                var x = (long) (round1 * correctionRate);
                var y = (long) (round2 * correctionRate);
                var intPoint = new IntPoint(x, y);
                points.Add(intPoint);
            }

            var list = new List<IntPoint>(points.Count);
            list.AddRange(points);
            // Even-odd filling splits a self-intersecting outline into simple polygons, and each
            // becomes its own loop.
            List<List<IntPoint>> simplePolys = Clipper.SimplifyPolygon(list, PolyFillType.pftEvenOdd);
            List<CurveLoop> revitLoops = new List<CurveLoop>();
            foreach (List<IntPoint> poly in simplePolys)
            {
                List<XYZ> xyzPoints = new List<XYZ>();
                for (int i = 0; i < poly.Count; i++)
                {
                    // correctionRate is a double here, so the division keeps the fraction without
                    // a cast.
                    double xPoint = poly[i].X / correctionRate;
                    double yPoint = poly[i].Y / correctionRate;
                    var newPoint = new XYZ(xPoint, yPoint, z);
                    xyzPoints.Add(newPoint);
                }

                int index1 = 0;
                while (index1 < xyzPoints.Count)
                {
                    int index2 = index1.Equals(xyzPoints.Count - 1) ? 0 : index1 + 1;

                    double distance = xyzPoints[index1].DistanceTo(xyzPoints[index2]);
                    if (distance >= GlobalVars.ShortCurveTolerance)
                        index1++;
                    else
                        xyzPoints.RemoveAt(index2);
                }

                // create the revit curve loop
                var revitCurveLoop = new CurveLoop();
                for (int i = 0; i < xyzPoints.Count; i++)
                {
                    int index = i.Equals(xyzPoints.Count - 1) ? 0 : i + 1;
                    Curve line = Line.CreateBound(xyzPoints[i], xyzPoints[index]);
                    revitCurveLoop.Append(line);
                }

                // Polygons that do not close are dropped, so the result can be empty.
                if (!revitCurveLoop.IsOpen())
                {
                    revitLoops.Add(revitCurveLoop);
                }
            }

            return revitLoops;
        }
    }
}
