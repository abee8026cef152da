/*
 * Adds an Arc2d extension that maps any point to the arc point at the same angle around the
 * center, with angles past the end held at the end.
 */
using g3;
using System;

namespace BralaVik.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Samples the arc at the angular position of the given point.
        /// </summary>
        public static Vector2d Tangent(this Arc2d arc, Vector2d pointOnArc)
        {
            Vector2d _normalVector;
            double radiansPos, startDeg, endDeg, totalDeg, currentDeg, percentCompleted;

            Vector2d offset = pointOnArc - arc.Center;
            _normalVector = offset.Normalized;
            // Atan2 gives the point's direction from the center in radians; the two table values
            // rescale it to the units of AngleStartDeg and AngleEndDeg so the comparisons below
            // hold.
            radiansPos = ((Math.Atan2(_normalVector.y, _normalVector.x)) * ResourceTables.GetDouble(29)) / ResourceTables.GetDouble(26);

            startDeg = arc.AngleStartDeg;
            endDeg = arc.AngleEndDeg;
            // A reversed arc is measured from its end angle, so the bounds are swapped before
            // progress is measured.
            if (arc.IsReversed)
            {
                var temp = endDeg;
                endDeg = startDeg;
                startDeg = temp;
            }

            totalDeg = endDeg - startDeg;
            currentDeg = radiansPos - startDeg;
            // An angle before the start wraps by a full turn taken from the table, and one past
            // the span is clamped, so a point beyond the end maps to the end.
            if (currentDeg < ResourceTables.GetDouble(5)) currentDeg += ResourceTables.GetDouble(30);
            if (currentDeg > totalDeg) currentDeg = totalDeg;
            // Spans at or below the table threshold skip the division and use the table default
            // fraction.
            percentCompleted = totalDeg > ResourceTables.GetDouble(17) ? (currentDeg / totalDeg) : ResourceTables.GetDouble(5);

            return arc.SampleT(percentCompleted);
        }
    }
}
