/*
 * Builds a flat, closed CurveLoop footprint for a solid that is extruded through a vertical band.
 * The band runs from 2 units below the lowest picked Z to 2 units above the highest. The footprint
 * is either a 10-unit-wide rectangle beside two picked points, or a chain of selected edge curves
 * closed by a box offset toward the center. UpdateSolidData later re-closes the stored edge chain
 * with straight lines to a newly picked point, lowering or raising the band first if that point
 * lies outside it. Every curve is flattened to the shared base elevation, and each closing segment
 * is checked against the document's short-curve tolerance. When a segment is too short, that
 * closing step is skipped.
 */
using Autodesk.Revit.DB;
using CurbRampCreator.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CurbRampCreator.Entities
{
    public class EnvRampSolid
    {
        /// <summary>
        /// Read from the application once per construction. Every closing segment is measured
        /// against it before Line.CreateBound is called, because Revit does not accept lines
        /// shorter than this.
        /// </summary>
        private double _shortCurveTolerance;
        private double _zMin = 0;

        /// <summary>
        /// Elevation at which all footprint curves are drawn, kept at _zMin - 2. The flattening
        /// helpers read it at call time, so they follow any later change.
        /// </summary>
        private double _backToZero = 0;

        /// <summary>
        /// Top of the band is _zMax + 2, and _extrusionDistance is always the gap between that top
        /// and _backToZero.
        /// </summary>
        private double _zMax = 0;
        private double _heightExtruded = 0;
        private CurveLoop _solidContour = null;
        private List<Curve> _solidContourCurves = null;
        /// <summary>
        /// Flattened copies of the selected edge curves, set only by the curve-based constructor.
        /// Their count tells UpdateSolidData how many leading entries of _solidContourCurves form
        /// the edge chain.
        /// </summary>
        private List<Curve> _edgeCurves = null;
        private double _extrusionDistance = 0;
        /// <summary>
        /// Set to true only when UpdateSolidData closes the loop through the curved-wall branch,
        /// and reset to false by the plain branch.
        /// </summary>
        private bool _needToSwapPointsAfterPickObject = false;
        private XYZ _edgeVector = null;
        private XYZ _toCenterNormalizedVector = null;

        /// <summary>
        /// Example: picked Z values of 3 and 5 give a base of 1, a top of 7 and an extrusion
        /// distance of 6.
        /// </summary>
        public EnvRampSolid(Document doc, XYZ point1, XYZ point2)
        {
            _needToSwapPointsAfterPickObject = false;
            _shortCurveTolerance = doc.Application.ShortCurveTolerance;
            _zMin = Math.Min(point1.Z, point2.Z);
            _zMax = Math.Max(point1.Z, point2.Z);
            _backToZero = _zMin - 2;
            _heightExtruded = _zMax + 2;
            _extrusionDistance = Math.Abs(_heightExtruded - _backToZero);
            var cornerPointA = new XYZ(point1.X, point1.Y, _backToZero);
            var cornerPointB = new XYZ(point2.X, point2.Y, _backToZero);
            _edgeVector = (cornerPointB - cornerPointA).Normalize();
            // The edge direction crossed with BasisZ gives a horizontal unit perpendicular. For an
            // edge along +X it is -Y, so the rectangle lies to the right of A→B when viewed from
            // above.
            _toCenterNormalizedVector = _edgeVector.CrossProduct(XYZ.BasisZ);
            var cornerPointC = cornerPointB + 10 * _toCenterNormalizedVector;
            var cornerPointD = cornerPointA + 10 * _toCenterNormalizedVector;
            try
            {
                // Sides BC and DA are always 10 long, while AB and CD have the plan distance
                // between the two points. The check therefore fails only when the points nearly
                // coincide in plan, and then the contour stays null.
                var check = CheckIfAnyLineLesserThanShortCurveTolerance(_shortCurveTolerance, (cornerPointA, cornerPointB), (cornerPointB, cornerPointC), (cornerPointC, cornerPointD), (cornerPointD, cornerPointA));
                if (!check)
                {
                    var line1 = Line.CreateBound(cornerPointA, cornerPointB);
                    var line2 = Line.CreateBound(cornerPointB, cornerPointC);
                    var line3 = Line.CreateBound(cornerPointC, cornerPointD);
                    var line4 = Line.CreateBound(cornerPointD, cornerPointA);
                    _solidContourCurves = new List<Curve> { line1, line2, line3, line4 };
                    _solidContour = CurveLoop.Create(_solidContourCurves);
                }
            }
            catch (Exception)
            {
                // Any Revit geometry failure leaves no contour, so callers must test SolidContour
                // for null.
                _solidContour = null;
                return;
            }
        }

        /// <summary>
        /// The curves must be non-empty and chained end to start in list order. The first curve's
        /// start and the last curve's end are joined directly, and CurveLoop.Create needs a
        /// contiguous loop.
        /// </summary>
        public EnvRampSolid(Document doc, List<Curve> curves, DataFromSelection dataFromSelection)
        {
            _shortCurveTolerance = doc.Application.ShortCurveTolerance;
            var points = curves.SelectMany(x => x.Tessellate()).ToList();
            // The lowest and highest tessellated Z values set the band, so curved edges that dip
            // between their endpoints are covered.
            _zMin = points.Select(x => x.Z).OrderBy(x => x).First();
            _zMax = points.Select(x => x.Z).OrderByDescending(x => x).First();
            _backToZero = _zMin - 2;
            _heightExtruded = _zMax + 2;
            _extrusionDistance = Math.Abs(_heightExtruded - _backToZero);
            var allSketchCurves = new List<Curve>();
            _edgeCurves = new List<Curve>();

            foreach (var c in curves)
            {
                Curve sketchCurve = null;
                // Lines are rebuilt from their flattened endpoints. Any other curve is tessellated
                // and refit as a HermiteSpline through the flattened points, so the whole chain
                // lies in one plane.
                if (c is Line l)
                {
                    var point1 = l.GetEndPoint(0);
                    var point2 = l.GetEndPoint(1);
                    sketchCurve = Line.CreateBound(new XYZ(point1.X, point1.Y, _backToZero), new XYZ(point2.X, point2.Y, _backToZero));
                }
                else
                {
                    var tessellatedPoints = c.Tessellate().ToList();
                    var points2 = tessellatedPoints.Select(x => TransformToBackToZero(x)).ToList();
                    sketchCurve = HermiteSpline.Create(points2, false);
                }
                allSketchCurves.Add(sketchCurve);
                _edgeCurves.Add(sketchCurve);
            }

            var cPointA = allSketchCurves.First().GetEndPoint(0);
            var cPointB = allSketchCurves.Last().GetEndPoint(1);
            // This is the chord between the chain's two ends. If it is shorter than the tolerance,
            // as for a closed or nearly closed chain, no box is built.
            var check = CheckIfAnyLineLesserThanShortCurveTolerance(_shortCurveTolerance, (cPointA, cPointB));
            if (!check)
            {
                Curve baseLine = Line.CreateBound(cPointA, cPointB);
                var sketchPoints = allSketchCurves.SelectMany(x => x.Tessellate()).ToList();
                // maxDistance is how far the chain bulges from the chord. The far side of the box
                // sits that far plus 15 along ToCenterVector, so it clears the curves. Example: an
                // arc bulging 4 from its chord gives a far side 19 units out, scaled by that
                // vector's length.
                var distances = sketchPoints.Select(x => baseLine.Distance(x)).ToList();
                var maxDistance = distances.Max();
                var cPoint3 = cPointB + (maxDistance + 15) * dataFromSelection.ToCenterVector;
                var cPoint4 = cPointA + (maxDistance + 15) * dataFromSelection.ToCenterVector;
                try
                {
                    var check2 = CheckIfAnyLineLesserThanShortCurveTolerance(_shortCurveTolerance, (cPointB, cPoint3), (cPoint3, cPoint4), (cPoint4, cPointA));
                    if (!check2)
                    {
                        // Closing order B→3→4→A continues from the chain's end back to its start,
                        // which keeps the loop contiguous.
                        var line3 = Line.CreateBound(cPointB, cPoint3);
                        allSketchCurves.Add(line3);
                        var line4 = Line.CreateBound(cPoint3, cPoint4);
                        allSketchCurves.Add(line4);
                        var line5 = Line.CreateBound(cPoint4, cPointA);
                        allSketchCurves.Add(line5);
                        _solidContourCurves = allSketchCurves;
                        _solidContour = CurveLoop.Create(_solidContourCurves);
                    }
                }
                catch (Exception)
                {
                    _solidContour = null;
                }
            }
            else
            {
                _solidContour = null;
                return;
            }
        }

        public XYZ EdgeVector => _edgeVector;
        public XYZ ToCenterNormalizedVector => _toCenterNormalizedVector;
        public CurveLoop SolidContour { get => _solidContour; set => _solidContour = value; }
        public double ExtrusionDistance { get => _extrusionDistance; set => _extrusionDistance = value; }
        public List<Curve> EdgeCurves { get => _edgeCurves; set => _edgeCurves = value; }
        public List<Curve> SolidContourCurves { get => _solidContourCurves; set => _solidContourCurves = value; }
        public bool NeedToSwapPointsAfterPickObject { get => _needToSwapPointsAfterPickObject; set => _needToSwapPointsAfterPickObject = value; }

        /// <summary>
        /// Re-closes the stored edge chain to the last entry of points. It relies on
        /// _solidContourCurves and _edgeCurves already holding a chain, as left by the curve-based
        /// constructor or an earlier call.
        /// </summary>
        public void UpdateSolidData(Document _doc, bool isDefaultBox, bool isLeftFirst, bool isFirstEntry, List<XYZ> points)
        {
            var p = points.Last();
            var checkZ = false;
            // Only one bound can move per call. Example: with _zMin 3 and p.Z 1, the base drops to
            // -1 and the extrusion grows by 2. Only a lowered base forces the edge curves to be
            // re-flattened.
            if (p.Z < _zMin)
            {
                _zMin = p.Z;
                _backToZero = _zMin - 2;
                _extrusionDistance = Math.Abs(_heightExtruded - _backToZero);
                checkZ = true;
            }
            else if (p.Z > _zMax)
            {
                _zMax = p.Z;
                _heightExtruded = _zMax + 2;
                _extrusionDistance = Math.Abs(_heightExtruded - _backToZero);
            }

            var firstEntry = new List<Curve>();
            // The closing lines are always appended after the edge curves, so taking
            // _edgeCurves.Count leading entries recovers the edge chain.
            foreach (var c in _solidContourCurves.Take(_edgeCurves.Count()))
            {
                if (checkZ)
                {
                    Curve sketchCurve = null;
                    if (c is Line l)
                    {
                        var point1 = l.GetEndPoint(0);
                        var point2 = l.GetEndPoint(1);
                        sketchCurve = Line.CreateBound(new XYZ(point1.X, point1.Y, _backToZero), new XYZ(point2.X, point2.Y, _backToZero));
                    }
                    else
                    {
                        var tessellatedPoints = c.Tessellate().ToList();
                        var points2 = tessellatedPoints.Select(x => ReverseCurveSecondStage(x)).ToList();
                        sketchCurve = HermiteSpline.Create(points2, false);
                    }
                    firstEntry.Add(sketchCurve);
                }
                else
                {
                    firstEntry.Add(c);
                }
            }

            if (!isLeftFirst)
            {
                if (isDefaultBox)
                {
                    if (isFirstEntry)
                    {
                        // Reversing both the order and each curve keeps the chain connected but
                        // running from its old end to its old start. This swaps which end becomes
                        // fPoint and which becomes sPoint below.
                        firstEntry = firstEntry.AsEnumerable().Reverse().Select(x => x.CreateReversed()).ToList();
                    }
                }
            }

            Line line2 = null;
            Line line3 = null;
            XYZ fPoint = null;
            XYZ sPoint = null;
            var targetPoint = new XYZ(p.X, p.Y, _backToZero);
            fPoint = firstEntry.First().GetEndPoint(0);
            sPoint = firstEntry.Last().GetEndPoint(1);

            var isCurvedWall = false;
            // With four points, the third one becomes an extra corner. A line from the chain's end
            // to it is appended, and it becomes the new open end.
            if (points.Count == 4)
            {
                var p3 = new XYZ(points[2].X, points[2].Y, _backToZero);
                var line = Line.CreateBound(sPoint, p3);
                firstEntry.Add(line);

                sPoint = p3;

                // Tests whether the straight line from the chain start to the target partially
                // overlaps that appended line, as judged by GeomUtils.CurvesPartiallyOverlap.
                isCurvedWall = GetCurveProperties(_doc, _shortCurveTolerance, firstEntry.Last(), fPoint, targetPoint);
            }

            try
            {
                if (isCurvedWall)
                {
                    // In this case the appended line is dropped. The loop then closes chain end →
                    // target → third point → chain start, so it reaches the third point from the
                    // target's side instead.
                    var curvedWallCurves = new List<Curve>();
                    curvedWallCurves.AddRange(firstEntry.Take(firstEntry.Count - 1));
                    var orignalSEndPoint = sPoint;
                    sPoint = curvedWallCurves.Last().GetEndPoint(1);
                    var check = CheckIfAnyLineLesserThanShortCurveTolerance(_shortCurveTolerance, (sPoint, targetPoint), (targetPoint, orignalSEndPoint), (orignalSEndPoint, fPoint));
                    // If any segment is too short, the contour, the curve list and the swap flag
                    // keep their previous values, although the Z band has already been updated
                    // above.
                    if (!check)
                    {
                        line2 = Line.CreateBound(sPoint, targetPoint);
                        line3 = Line.CreateBound(targetPoint, orignalSEndPoint);
                        var line4 = Line.CreateBound(orignalSEndPoint, fPoint);
                        curvedWallCurves.Add(line2);
                        curvedWallCurves.Add(line3);
                        curvedWallCurves.Add(line4);
                        _solidContourCurves = curvedWallCurves;
                        _solidContour = CurveLoop.Create(_solidContourCurves);
                        _needToSwapPointsAfterPickObject = true;
                    }
                }
                else
                {
                    // Otherwise the loop closes end → target → start. With four points, the end is
                    // the third point reached through the appended line.
                    var check = CheckIfAnyLineLesserThanShortCurveTolerance(_shortCurveTolerance, (sPoint, targetPoint), (targetPoint, fPoint));
                    if (!check)
                    {
                        line2 = Line.CreateBound(sPoint, targetPoint);
                        line3 = Line.CreateBound(targetPoint, fPoint);
                        firstEntry.Add(line2);
                        firstEntry.Add(line3);
                        _solidContourCurves = firstEntry;
                        _solidContour = CurveLoop.Create(_solidContourCurves);
                        _needToSwapPointsAfterPickObject = false;
                    }
                }
            }
            catch (Exception)
            {
                // A failed Revit call clears the contour but keeps the curve list and the updated
                // band.
                _solidContour = null;
                return;
            }
        }

        /// <summary>
        /// Returns false without testing overlap when the two points are closer than the tolerance,
        /// because no line can be built between them.
        /// </summary>
        private bool GetCurveProperties(Document a, double shortCurveTolerance, Curve containCurve, XYZ sPoint, XYZ targetPoint)
        {
            var isCurvedWall = false;
            var check = CheckIfAnyLineLesserThanShortCurveTolerance(shortCurveTolerance, (sPoint, targetPoint));
            if (!check)
            {
                var p3CurvedWallTemp = Line.CreateBound(sPoint, targetPoint);
                isCurvedWall = GeomUtils.CurvesPartiallyOverlap(p3CurvedWallTemp, containCurve);
            }

            return isCurvedWall;
        }

        /// <summary>
        /// Returns true at the first pair closer than the tolerance and skips the remaining pairs.
        /// A distance equal to the tolerance counts as long enough, and false means every pair can
        /// become a line.
        /// </summary>
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1, (XYZ, XYZ) p2, (XYZ, XYZ) p3, (XYZ, XYZ) p4)
        {
            var isLessThanShortCurveTolerance = false;
            var distance1 = p1.Item1.DistanceTo(p1.Item2);
            if (distance1 < shortCurveTolerance)
            {
                return true;
            }
            else
            {
                var distance2 = p2.Item1.DistanceTo(p2.Item2);
                if (distance2 < shortCurveTolerance)
                {
                    return true;
                }
                else
                {
                    var distance3 = p3.Item1.DistanceTo(p3.Item2);
                    if (distance3 < shortCurveTolerance)
                    {
                        return true;
                    }
                    else
                    {
                        var distance4 = p4.Item1.DistanceTo(p4.Item2);
                        if (distance4 < shortCurveTolerance)
                        {
                            return true;
                        }
                        else
                        {
                            return isLessThanShortCurveTolerance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same test as the four-pair version, for three pairs.
        /// </summary>
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1, (XYZ, XYZ) p2, (XYZ, XYZ) p3)
        {
            var isLessThanShortCurveTolerance = false;
            var distance1 = p1.Item1.DistanceTo(p1.Item2);
            if (distance1 < shortCurveTolerance)
            {
                return true;
            }
            else
            {
                var distance2 = p2.Item1.DistanceTo(p2.Item2);
                if (distance2 < shortCurveTolerance)
                {
                    return true;
                }
                else
                {
                    var distance3 = p3.Item1.DistanceTo(p3.Item2);
                    if (distance3 < shortCurveTolerance)
                    {
                        return true;
                    }
                    else
                    {
                        return isLessThanShortCurveTolerance;
                    }
                }
            }
        }

        /// <summary>
        /// Same test for two pairs.
        /// </summary>
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1, (XYZ, XYZ) p2)
        {
            var isLessThanShortCurveTolerance = false;
            var distance1 = p1.Item1.DistanceTo(p1.Item2);
            if (distance1 < shortCurveTolerance)
            {
                return true;
            }
            else
            {
                var distance2 = p2.Item1.DistanceTo(p2.Item2);
                if (distance2 < shortCurveTolerance)
                {
                    return true;
                }
                else
                {
                    return isLessThanShortCurveTolerance;
                }
            }
        }

        /// <summary>
        /// Same test for a single pair. A pair of identical points always returns true for a
        /// positive tolerance.
        /// </summary>
        public static bool CheckIfAnyLineLesserThanShortCurveTolerance(double shortCurveTolerance, (XYZ, XYZ) p1)
        {
            var isLessThanShortCurveTolerance = false;
            var distance1 = p1.Item1.DistanceTo(p1.Item2);
            if (distance1 < shortCurveTolerance)
            {
                return true;
            }
            else
            {
                return isLessThanShortCurveTolerance;
            }
        }

        /// <summary>
        /// Keeps X and Y and takes Z from _backToZero at call time.
        /// </summary>
        private XYZ TransformToBackToZero(XYZ a)
        {
            return new XYZ(a.X, a.Y, _backToZero);
        }

        /// <summary>
        /// Flattens exactly as TransformToBackToZero does. UpdateSolidData calls it after lowering
        /// the base, so curves land on the new base.
        /// </summary>
        private XYZ ReverseCurveSecondStage(XYZ a)
        {
            return new XYZ(a.X, a.Y, _backToZero);
        }
    }
}
