/*
 * Reduces an ordered point sequence to fewer curves. From each start point it takes a line to the
 * next distinct point and extends it while later points stay within 0.1° of that first direction.
 * If the third point breaks the line, it fits an arc through the three points instead and extends
 * it while refitted arcs keep nearly the same center and radius. An arc made from only three
 * points is replaced by two segments. The fields _lastDirection and _lastArcPoints are reset by
 * TryGetFirstCurve at the start of each run and read by the extension steps. After all runs, the
 * first and last curves are merged when the sequence closes and they continue each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS
{
    public class CurveSimplifier : ICurveSimplifier
    {
        private XYZ _lastDirection;
        private IList<XYZ> _lastArcPoints;

        public IList<Curve> Simplify(IList<XYZ> points, SimplifyType simplifyType, Document doc)
        {
            List<Curve> curves = new List<Curve>();
            for (int i = 0; i < points.Count; i++)
            {
                // A null result means no distinct point follows i, which ends the loop.
                var firstCurve = TryGetFirstCurve(points, i, out int indexOfCurve);
                if (firstCurve == null) break;
                // Example with points (0,0), (1,0), (2,0), (2,1) and i=0: the line reaches (2,0),
                // so k=3 and indexOfCurve=1. tempI is 1, so the next run starts at (2,0).
                var (curvesToAdd, k) = ProcessInitialCurve(firstCurve, points, indexOfCurve);
                curves.AddRange(curvesToAdd);

                // Each run shares its last point with the next run: k points span i and
                // indexOfCurve..indexOfCurve+k-2, and the loop's own i++ then lands on
                // indexOfCurve+k-2. Runs of two adjacent points leave i unchanged.
                int tempI = indexOfCurve + k - 3;
                if (tempI > i) i = tempI;
            }

            // Only the seam between the last and the first curve is examined here.
            curves = GlueInsignificantSegments2(curves);

            return curves;
        }

        /// <summary>
        /// Заменяет дугу по трём последним точкам двумя отрезками.
        /// Если отрезок построить нельзя - возвращает один отрезок от первой до последней точки.
        /// </summary>
        private IList<Curve> ApproximateArcBySegments(Arc arc)
        {
            // _lastArcPoints holds exactly the three points the arc was fitted through, because
            // this is called only when the run counted three points.
            XYZ start = _lastArcPoints[0];
            XYZ middle = _lastArcPoints[1];
            XYZ end = _lastArcPoints[2];

            Curve firstLine = TryCreateLine(start, middle);
            // Line.CreateBound throws on points that are too close together; TryCreateLine turns
            // that into null, and the chord from start to end is used instead.
            if (firstLine == null) return new List<Curve> { TryCreateLine(start, end) };

            Curve secondLine = TryCreateLine(middle, end);
            if (secondLine == null) return new List<Curve> { TryCreateLine(start, end) };

            return new List<Curve> { firstLine, secondLine };
        }

        private Curve TryCreateLine(XYZ start, XYZ end)
        {
            try
            {
                return Line.CreateBound(start, end);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Склеивает первую и последнюю кривые замкнутой последовательности,
        /// если они продолжают друг друга.
        /// </summary>
        private List<Curve> GlueInsignificantSegments2(List<Curve> curves)
        {
            if (curves.Count < 2) return curves;

            Curve first = curves.First();
            Curve last = curves.Last();
            // The sequence counts as closed only if the first curve starts where the last one
            // ends, within 1e-5 in Revit internal units.
            if (first.GetEndPoint(0).DistanceTo(last.GetEndPoint(1)) > 1e-5) return curves;

            if (first is Line firstLine)
            {
                if (last is Line lastLine) return GlueLines(curves, firstLine, lastLine);
            }
            else if (first is Arc firstArc)
            {
                if (last is Arc lastArc) return GlueArcs(curves, firstArc, lastArc);
            }

            return curves;
        }

        private List<Curve> GlueArcs(List<Curve> curves, Arc first, Arc last)
        {
            if (HasSameOrigin(first, last))
            {
                Arc gluedArc = null;
                // When the two arcs leave a gap, the merged arc spans from the last arc's start to
                // the first arc's end and passes through the seam point. Otherwise they already
                // cover the circle, so a full circle is built.
                if (last.GetEndPoint(0).DistanceTo(first.GetEndPoint(1)) > 1e-10)
                {
                    gluedArc = Arc.Create(last.GetEndPoint(0), first.GetEndPoint(1), last.GetEndPoint(1));
                }
                else
                {
                    gluedArc = Arc.Create(first.Center, first.Radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                }

                // Removing index 0 first and then the new last index drops both originals; the
                // merged curve goes to the end of the list.
                curves.RemoveAt(0);
                curves.RemoveAt(curves.Count - 1);
                curves.Add(gluedArc);
            }

            return curves;
        }

        private List<Curve> GlueLines(List<Curve> curves, Line first, Line last)
        {
            // The lines must point the same way within 1e-10 after normalizing; opposite
            // directions are never merged.
            if (last.Direction.Normalize().DistanceTo(first.Direction.Normalize()) < 1e-10)
            {
                Line gluedLine = Line.CreateBound(last.GetEndPoint(0), first.GetEndPoint(1));

                curves.RemoveAt(0);
                curves.RemoveAt(curves.Count - 1);
                curves.Add(gluedLine);
            }

            return curves;
        }

        private (IList<Curve>, int) ProcessInitialCurve(Curve initialCurve, IList<XYZ> points, int headPointIndex)
        {
            Curve currCurve = initialCurve.Clone();
            int countOfPoints = 2; 

            for (int i = headPointIndex + 1; i < points.Count; i++)
            {
                // isBeginning is true only while the run has two points, so only the third point
                // can turn a line into an arc. Later, a deviating point ends a line run.
                Curve possibleCurve = TryToGetNewCurve(currCurve, points[i], countOfPoints == 2);
                if (possibleCurve == null) break;

                countOfPoints++;
                _lastArcPoints.Add(points[i]);
                currCurve = possibleCurve;
            }

            // Arcs fitted through four or more points are kept as arcs.
            if (countOfPoints == 3 && currCurve is Arc)
            {
                Arc arc = currCurve as Arc;
                return (ApproximateArcBySegments(arc), countOfPoints);
            }

            return (new List<Curve> { currCurve }, countOfPoints);
        }

        private Curve TryToGetNewCurve(Curve initCurve, XYZ point, bool isBeginning)
        {
            switch (initCurve)
            {
                case Line line:
                    // The new line runs from the run's start to the new point and is compared with
                    // the first segment's direction, so deviation is measured from the start
                    // rather than step by step.
                    Curve possibleLine = TryToGetNextLord(line, point);
                    if (possibleLine != null) return possibleLine;

                    if (isBeginning)
                    {
                        return TriggerArcCreation(line, point);
                    }

                    return null;
                case Arc arc:
                    return TryToGetNextArcCurve(arc, point);
            }

            return null;
        }

        private Curve TriggerArcCreation(Line line, XYZ point)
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

        private Curve TryToGetNextArcCurve(Arc arc, XYZ point)
        {
            try
            {
                // Returning to the arc's start closes the run into a full circle in the XY plane.
                if (arc.GetEndPoint(0).DistanceTo(point) < 1e-10)
                {
                    return Arc.Create(arc.Center, arc.Radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
                }

                // The new arc keeps the current endpoints and passes through the new point.
                // Collinear points make Arc.Create throw, which gives null and ends the run.
                Arc newArc = Arc.Create(arc.GetEndPoint(0), point, arc.GetEndPoint(1));

                return HasSameOrigin(newArc, arc) ? newArc : null;
            }
            catch
            {
                return null;
            }
        }

        private bool HasSameOrigin(Arc arc1, Arc arc2)
        {
            double distanceBetweenOrigs = arc1.Center.DistanceTo(arc2.Center);
            double distanceBetweenRadii = Math.Abs(arc1.Radius - arc2.Radius);

            // Both the center shift and the radius change must stay under 4e-2 in internal units.
            return distanceBetweenOrigs < 4e-2 && distanceBetweenRadii < 4e-2;
        }

        private Curve TryToGetNextLord(Line oldLine, XYZ point)
        {
            try
            {
                Line newLine = Line.CreateBound(oldLine.GetEndPoint(0), point);
                XYZ newDirection = newLine.Direction.Normalize();

                double angleDeviation = Math.Abs(_lastDirection.AngleTo(newDirection));

                // 0.1° в радианах
                return angleDeviation < 0.0017453292519943296 ? newLine : null;
            }
            catch
            {
                return null;
            }
        }

        private Curve TryGetFirstCurve(IList<XYZ> points, int startIndex, out int lastIndex)
        {
            lastIndex = 0;    
            for (int i = startIndex + 1; i < points.Count; i++)
            {
                try
                {
                    lastIndex = i;
                    // Points that coincide with the start point make CreateBound throw and are
                    // skipped, so the first line reaches the next distinct point.
                    Line line = Line.CreateBound(points[startIndex], points[i]);

                    _lastDirection = line.Direction.Normalize();

                    // Starts the run's point list with the line's two endpoints, which
                    // ProcessInitialCurve then extends.
                    _lastArcPoints = new List<XYZ>() { line.GetEndPoint(0), line.GetEndPoint(1) };

                    return line;
                }
                catch { }
            }

            return null;
        }
    }
}
