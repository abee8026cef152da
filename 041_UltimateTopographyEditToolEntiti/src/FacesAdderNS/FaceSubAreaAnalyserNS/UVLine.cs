/*
 * A straight segment in a face's UV space, with a segment-to-segment intersection test and a check
 * for whether a point lies on the segment, both with a small tolerance.
 */
using System;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS
{
    internal class UVLine
    {
        private const double Tolerance = 0.0000000001;

        public UV StartPoint { get; }

        public UV EndPoint { get; }

        public UVLine(UV start, UV end)
        {
            StartPoint = start;
            EndPoint = end;
        }

        public UV Intersect(UVLine uvLine)
        {
            var v1 = EndPoint - StartPoint;
            var v2 = uvLine.EndPoint - uvLine.StartPoint;

            if (Math.Abs(v1.CrossProduct(v2)) < 1e-10)
            {
                return null; // Линии параллельны или совпадают
            }

            // t is the parameter along this segment (0 at StartPoint, 1 at EndPoint) where the two
            // lines cross.
            var t = (uvLine.StartPoint - StartPoint).CrossProduct(v2) / v1.CrossProduct(v2);

            if (!IsBetweenZeroAndOne(t))
            {
                return null;
            }

            // Clamping keeps a point that is just past an end, within Tolerance, exactly on this
            // segment.
            t = AdjustToZeroOrOne(t);

            // u is the matching parameter along the other segment; it must also fall within [0, 1]
            // for the segments to meet.
            var u = (StartPoint - uvLine.StartPoint).CrossProduct(v1) / v2.CrossProduct(v1);

            if (!IsBetweenZeroAndOne(u))
            {
                return null;
            }

            // Example: (0,0)-(2,0) against (1,-1)-(1,1) gives a cross product of 4, t = 2/4 = 0.5
            // and u = 0.5, so the result is (1,0).
            return StartPoint + v1 * t;
        }

        private bool IsBetweenZeroAndOne(double d)
        {
            return d < 1 + Tolerance && d > -Tolerance;
        }

        private double AdjustToZeroOrOne(double d)
        {
            if (d > 1)
            {
                return 1;
            }

            if (d < 0)
            {
                return 0;
            }

            return d;
        }

        public bool IsOnLine(UV uv)
        {
            var v1 = EndPoint - StartPoint;

            var v2 = uv - StartPoint;

            // The cross product is not normalized, so the collinearity tolerance is scaled by the
            // segment and offset lengths.
            var angleSin = v1.CrossProduct(v2);

            // The point must lie on the line and between the ends.
            if (Math.Abs(angleSin) > Tolerance)
            {
                return false;
            }

            var dot = v1.DotProduct(v2);
            // A dot product in [0, |v1|²] places the point's projection between StartPoint and
            // EndPoint.
            return dot > -Tolerance && dot < v1.DotProduct(v1) + Tolerance;
        }
    }
}
