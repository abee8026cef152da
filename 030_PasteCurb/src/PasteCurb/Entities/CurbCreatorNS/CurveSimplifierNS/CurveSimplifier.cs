/*
 * Fits lines and arcs to an ordered point list. From each start point it builds a line to the next
 * point far enough away, then grows that curve one point at a time. The curve stays a line while
 * its direction holds and may bend into an arc only at the first extension. Afterwards a closed
 * result has its first and last curves merged at the seam. The fields _mainDirection and
 * _processedPoints are reset for each start and read while the curve grows, so calls must not
 * overlap.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using PasteCurb.Common.Enumerations;

namespace PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS
{
    public class CurveSimplifier : ICurveSimplifier
    {
        private XYZ _mainDirection;
        private IList<XYZ> _processedPoints;

        public CurveSimplifier() { }

        public IList<Curve> Simplify(IList<XYZ> points, SimplifyType simplifyType, Document doc)
        {
            var curves = new List<Curve>();

            for (int i = 0; i < points.Count; i++)
            {
                Curve curve = CreateInitialCurveFromPoint(points, i, out int p);

                if (curve == null)
                    break;

                (IList<Curve> extendedCurve, int k) = ExtendCurve(curve, points, p);
                curves.AddRange(extendedCurve);

                // k counts points the grown curve covers from p on; the loop jumps past them,
                // keeping the last covered point as the next start.
                int step = p + k - 3;
                if (step > i)
                    i = step;
            }

            curves = SimplifyCurvesList(curves);

            return curves;
        }
        private IList<Curve> ChangeArcListToCurveList(Curve c, int i)
        {
            if (c is Arc arc && i == 3)
                return ChangeArcToCurveList(arc)
                    .Where(f => !(f is Arc a && a.Length <= 0.00001))
                    .ToList();

            return new List<Curve> { c };
        }

        /// <summary>
        /// An arc resting on only three points is replaced by the lines p0–p1 and p1–p2. If either
        /// line cannot be built, a single line p0–p2 is returned instead.
        /// </summary>
        private IList<Curve> ChangeArcToCurveList(Arc arc)
        {
            XYZ p0 = _processedPoints[0];
            XYZ p1 = _processedPoints[1];
            XYZ p2 = _processedPoints[2];

            Curve line1 = MakeLineBound(p0, p1);
            if (line1 == null) return new List<Curve> { MakeLineBound(p0, p2) };

            Curve line2 = MakeLineBound(p1, p2);
            if (line2 == null) return new List<Curve> { MakeLineBound(p0, p2) };

            return new List<Curve> { line1, line2 };
        }

        private Curve MakeLineBound(XYZ t, XYZ endPoint)
        {
            Curve line;
            try
            {
                line = Line.CreateBound(t, endPoint);
            }
            catch
            {
                return null;
            }

            return line;
        }
        /// <summary>
        /// Merging is tried only for a closed list, where the first start is within 0.00001 of the
        /// last end, and only when the first and last curves are both lines or both arcs.
        /// </summary>
        private List<Curve> SimplifyCurvesList(List<Curve> t)
        {
            if (t.Count < 2)
            {
                return t;
            }

            Curve firstCurve = t.First();
            Curve lastCurve = t.Last();
            if (firstCurve.GetEndPoint(0).DistanceTo(lastCurve.GetEndPoint(1)) > 0.00001)
            {
                return t;
            }

            switch (firstCurve)
            {
                case Line firstLine when lastCurve is Line lastLine:
                    return SimplifyLinesList(t, firstLine, lastLine);
                case Arc firstArc when lastCurve is Arc lastArc:
                    return SimplifyArcsList(t, firstArc, lastArc);
                default:
                    return t;
            }
        }

        /// <summary>
        /// Arcs that share center and radius within tolerance become one arc from the last arc's
        /// start to the first arc's end, passing through the seam point. If those two points
        /// coincide, the arcs cover the whole circle, so a full circle in the global XY plane is
        /// used instead. The merged arc is appended at the end, which keeps the list continuous.
        /// </summary>
        private List<Curve> SimplifyArcsList(List<Curve> t, Arc firstArc, Arc lastArc)
        {
            if (IsArcEquivalent(firstArc, lastArc))
            {
                Arc arcToAdd = null;
                if (lastArc.GetEndPoint(0).DistanceTo(firstArc.GetEndPoint(1)) > 0.0000000001)
                {
                    arcToAdd = Arc.Create(lastArc.GetEndPoint(0), firstArc.GetEndPoint(1), lastArc.GetEndPoint(1));
                }
                else
                {
                    arcToAdd = Arc.Create(firstArc.Center, firstArc.Radius, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY);
                }

                t.RemoveAt(0);
                t.RemoveAt(t.Count - 1);
                t.Add(arcToAdd);
            }

            return t;
        }

        /// <summary>
        /// Unit directions within 0.0000000001 of each other mean the lines continue one another
        /// across the seam. They become one line from the last line's start to the first line's
        /// end, appended at the end of the list.
        /// </summary>
        private List<Curve> SimplifyLinesList(List<Curve> t, Line firstLine, Line lastLine)
        {
            XYZ dir1 = lastLine.Direction.Normalize();
            XYZ dir2 = firstLine.Direction.Normalize();

            if (dir1.DistanceTo(dir2) < 0.0000000001)
            {
                Line mergedLine = Line.CreateBound(lastLine.GetEndPoint(0), firstLine.GetEndPoint(1));

                t.RemoveAt(0);
                t.RemoveAt(t.Count - 1);
                t.Add(mergedLine);
            }

            return t;
        }

        /// <summary>
        /// Stops at the first following point that cannot extend the curve. i starts at 2 for the
        /// initial line's two points and counts each accepted point; the curve is cloned first, so
        /// the caller's curve is left unchanged.
        /// </summary>
        private (IList<Curve>, int) ExtendCurve(Curve strtCurve, IList<XYZ> points, int strtPoint)
        {
            Curve clonedCurve = strtCurve.Clone();
            int i = 2;

            for (int possiblePoint = strtPoint + 1; possiblePoint < points.Count; possiblePoint++)
            {
                // Only the first extension may turn a line into an arc, so a line that already
                // holds three collinear points stays straight.
                var extendedCurve = ExtendCurve(clonedCurve, points[possiblePoint], i == 2);
                if (extendedCurve == null)
                    break;

                i++;
                _processedPoints.Add(points[possiblePoint]);
                clonedCurve = extendedCurve;
            }

            // An i of 3 means the arc was fitted to just three points, so it is swapped for two
            // lines.
            if (i == 3 && clonedCurve is Arc arc)
                return (ChangeArcToCurveList(arc), i);

            return (new List<Curve> { clonedCurve }, i);
        }

        private Curve ExtendCurve(Curve curve, XYZ point, bool strongCheck)
        {
            if (curve is Line line)
            {
                Curve extendedLine = MakeLineWithPoint(line, point);
                if (extendedLine != null)
                {
                    return extendedLine;
                }

                if (strongCheck)
                {
                    return MakeArcWithPoint(line, point);
                }
            }

            if (curve is Arc arc1)
                return MakeArcWithPoint(arc1, point);

            return null;
        }

        /// <summary>
        /// Builds an arc from the line's start to the new point, passing through the line's end;
        /// returns null if Arc.Create throws.
        /// </summary>
        private Curve MakeArcWithPoint(Line line, XYZ point)
        {
            try
            {
                return Arc.Create(line.GetEndPoint(0), point, line.GetEndPoint(1));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A point that returns to the arc's start closes it into a full circle. Otherwise the arc
        /// through the new point is kept only if its center and radius stay within tolerance of the
        /// current arc.
        /// </summary>
        private Curve MakeArcWithPoint(Arc arc, XYZ point)
        {
            try
            {
                if (arc.GetEndPoint(0).DistanceTo(point) < 0.0000000001)
                {
                    return Arc.Create(arc.Center, arc.Radius, 0, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY);
                }

                Arc newArc = Arc.Create(arc.GetEndPoint(0), point, arc.GetEndPoint(1));
                return IsArcEquivalent(newArc, arc) ? newArc : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Centers must be less than 0.04 apart and radii must differ by less than 0.04, in
        /// internal length units.
        /// </summary>
        private bool IsArcEquivalent(Arc firstArc, Arc lastArc)
        {
            double diff1 = firstArc.Center.DistanceTo(lastArc.Center);
            double diff2 = System.Math.Abs(firstArc.Radius - lastArc.Radius);
            var result = diff1 < 0.04 && diff2 < 0.04;
            return result;
        }

        private Curve MakeLineWithPoint(Line baseLine, XYZ p)
        {
            try
            {
                var line = Line.CreateBound(baseLine.GetEndPoint(0), p);
                var d = line.Direction.Normalize();
                // The new line must stay within 0.0017453292519943296 radians (0.1 degree) of
                // _mainDirection, the first segment's direction, so drift is measured from the
                // start and not from the previous point.
                return System.Math.Abs(_mainDirection.AngleTo(d)) < 0.0017453292519943296 ? line : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Tries each later point until Line.CreateBound succeeds. That line sets _mainDirection,
        /// restarts _processedPoints with its two ends, and its index is returned in pointToSkipTo.
        /// Returns null when no later point works.
        /// </summary>
        private Curve CreateInitialCurveFromPoint(IList<XYZ> points, int currentpoint, out int pointToSkipTo)
        {
            pointToSkipTo = 0;

            for (int i = currentpoint + 1; i < points.Count; i++)
            {
                try
                {
                    pointToSkipTo = i;
                    var line = Line.CreateBound(points[currentpoint], points[i]);
                    _mainDirection = line.Direction.Normalize();
                    _processedPoints = new List<XYZ> { line.GetEndPoint(0), line.GetEndPoint(1) };
                    return line;
                }
                catch { }
            }

            return null;
        }
    }
}
