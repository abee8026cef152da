/*
 * Geometry helpers that turn picked points and Revit curves into closed loops, line chains and
 * normals for the topography tools. Point lists are cleaned by dropping any point too close to its
 * cyclic successor, then joined by bound lines into a closed chain in which the last point
 * connects back to the first; CreateRegionContour and TessellateOnLines both follow this pattern.
 * Curve collections are grouped or reordered by matching endpoints. CreateRegionContour,
 * CreateCurveLoops, TryAddToLoop and SortCurvesContiguous change the lists they are given, so
 * callers that need the original must pass a copy. The two planar tests use only X and Y and
 * ignore Z.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModifyTopography.Geometry
{
    /// <summary>
    /// Contains necessary geometry functions from the <see cref="Curve"/> class and operating on it for the project
    /// </summary>
    internal static class CurveFunctions
    {
        /// <summary>
        /// Gets the normal of the <see cref="Curve"/>
        /// </summary>
        public static XYZ GetCurveNormal(Curve curve)
        {
            // Tessellating gives a point list for any curve type. The chord from the first to the
            // last point is the reference direction, and the normal is the cross product of that
            // chord with a second direction that is not parallel to it.
            var tessellateCurve = curve.Tessellate().ToList();
            int count = tessellateCurve.Count;
            var firstPoint = tessellateCurve.Last() - tessellateCurve.First();
            XYZ otherPoint;
            XYZ normal = null;
            // Two points means a straight curve with no interior point to span a plane, so a fixed
            // axis is used. Z is chosen unless the chord is (nearly) vertical, where Z would give
            // a zero cross product, so Y is used instead. Example: chord (1,0,0) × BasisZ =
            // (0,-1,0).
            if (count.Equals(2))
            {
                double sum = Math.Abs(firstPoint.X) + Math.Abs(firstPoint.Y);
                if (sum > 1e-9) otherPoint = XYZ.BasisZ;
                else otherPoint = XYZ.BasisY;
                normal = firstPoint.CrossProduct(otherPoint).Normalize();
            }
            else
            {
                int index = 0;
                // Interior points are tried in order, and the loop stops at the first one off the
                // chord line. The bound count - 1 excludes the last point, which is the chord's
                // own end. If every interior point lies on the chord line, the last zero-length
                // cross product is returned without being normalized.
                while (++index < count - 1)
                {
                    otherPoint = tessellateCurve[index] - tessellateCurve.First();
                    normal = firstPoint.CrossProduct(otherPoint);
                    if (!normal.IsZeroLength())
                    {
                        normal = normal.Normalize();
                        break;
                    }
                }
            }
            return normal;
        }

        /// <summary>
        /// Creates contour from list of XYZ
        /// </summary>
        public static CurveLoop CreateRegionContour(List<XYZ> points, out string errorCreatingRegion)
        {
            // Whenever one of these messages is placed in errorCreatingRegion, the method returns
            // null.
            const string smallError = "The selection region too small.";
            const string creationError = "Failed to create region.";
            const string closedError = "The selected contour is not closed.";
            const string selfIntersectionError = "The selected contour has a self-intersection.";
            errorCreatingRegion = string.Empty;
            if (points.Count < 3)
            {
                errorCreatingRegion = smallError;
                return null;
            }
            int index = 0;
            // Any point closer than ShortCurveTolerance to its successor is dropped, wrapping from
            // the last point to the first. The index only advances when a pair is kept, so a run
            // of near-duplicates collapses to a single point. The caller's list is modified. A
            // single remaining point is compared with itself and removed, which leaves the list
            // empty.
            while (index < points.Count)
            {
                int secondPointIndex = index.Equals(points.Count - 1) ? 0 : index + 1;
                double distance = points[index].DistanceTo(points[secondPointIndex]);
                if (distance < GeometrySettings.ShortCurveTolerance)
                    points.RemoveAt(secondPointIndex);
                else
                    index++;
            }
            // This catches the case above where cleanup removed every point.
            if (!points.Any())
            {
                errorCreatingRegion = creationError;
                return null;
            }
            CurveLoop curveLoop = new CurveLoop();
            // Each point is joined to the next and the last to the first, so the loop is closed by
            // construction. If CreateBound or Append throws, for example on a zero-length line,
            // the method stops and reports the creation error.
            for (int i = 0; i < points.Count; i++)
            {
                int j = i.Equals(points.Count - 1) ? 0 : i + 1;
                try
                {
                    Curve curve = Line.CreateBound(points[i], points[j]);
                    curveLoop.Append(curve);
                }
                catch (Exception)
                {
                    errorCreatingRegion = creationError;
                    curveLoop = null;
                    break;
                }
            }
            if (curveLoop != null)
            {
                // IsOpen is still checked, and an open result is reported with the closed-contour
                // message.
                if (!curveLoop.IsOpen())
                {
                    // Every ordered pair of distinct edges is intersected. An overlap point that
                    // is not the start point of some edge means two edges cross away from a shared
                    // vertex. Adjacent edges touching at their common vertex are accepted because
                    // that point is a start point. The flag ends both loops at the first hit.
                    var edges = curveLoop.ToList();
                    var endPoints = edges.Select(x => x.GetEndPoint(0)).ToList();
                    var hasIntersect = false;
                    for (int i = 0; i < curveLoop.Count(); i++)
                    {
                        if (hasIntersect) break;
                        for (int j = 0; j < curveLoop.Count(); j++)
                        {
                            if (hasIntersect) break;
                            if (i.Equals(j)) continue;

                            var intResult = edges[i].UniversalIntersect(edges[j], out var results);
                            if (intResult.Equals(SetComparisonResult.Overlap))
                            {
                                var intersectionPoints = results.Cast<IntersectionResult>().Select(x => x.XYZPoint).ToList();
                                foreach (var intersectionPoint in intersectionPoints)
                                {
                                    var intersect = endPoints.Any(x => x.IsAlmostEqualTo(intersectionPoint));
                                    if (!intersect)
                                    {
                                        hasIntersect = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (hasIntersect)
                    {
                        errorCreatingRegion = selfIntersectionError;
                        curveLoop = null;
                    }
                }
                else
                {
                    errorCreatingRegion = closedError;
                    curveLoop = null;
                }
            }
            // This runs only when the loop passed the earlier checks. A loop with fewer than three
            // edges is reported as too small.
            if ((curveLoop != null) && curveLoop.Count() < 3)
            {
                errorCreatingRegion = smallError;
                curveLoop = null;
            }
            return curveLoop;
        }

        /// <summary>
        /// Tests in the XY plane whether segment AB (p1–p2) and segment CD (p3–p4) share a point,
        /// using slope-intercept forms. The endpoints are first swapped so that each segment runs
        /// from smaller to larger X. Only the local parameters are reassigned.
        /// </summary>
        public static bool CheckIntersectionOfTwoLineSegments(XYZ p1, XYZ p2, XYZ p3, XYZ p4)
        {
            if (p2.X < p1.X)
            {
                var tempp = p1;
                p1 = p2;
                p2 = tempp;
            }
            if (p4.X < p3.X)
            {
                var tempp = p3;
                p3 = p4;
                p4 = tempp;
            }
            // AB ends to the left of where CD starts.
            if (p2.X < p3.X)
            {
                return false;
            }
            else if (((p1.X - p2.X) == 0) && ((p3.X - p4.X) == 0))  //AB, CD вертикальные
            {
                if (p1.X == p3.X)
                {
                    if (Math.Max(p1.Y, p2.Y) < Math.Min(p3.Y, p4.Y) || Math.Min(p1.Y, p2.Y) > Math.Max(p3.Y, p4.Y)) //минимальный и максимальный Y не для всех участков AB и CD имеют одинаковые значения
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            else if (((p1.X - p2.X) == 0))  //AB вертикальный
            {
                // With AB vertical, CD's line is evaluated at AB's X, and the result must lie
                // within CD's X range and within AB's Y range.
                double Xg1 = p1.X;
                double kCD = (p3.Y - p4.Y) / (p3.X - p4.X);
                double bCD = p3.Y - kCD * p3.X;
                double Yg1 = (kCD * Xg1 + bCD);
                if (p3.X <= Xg1 && p4.X >= Xg1 && Math.Min(p1.Y, p2.Y) <= Yg1 && Math.Max(p1.Y, p2.Y) >= Yg1)
                {
                    return true;
                }
                else
                    return false;
            }
            else if (((p3.X - p4.X) == 0)) //CD вертикальный
            {
                // This mirrors the case above with the roles swapped: AB's line is evaluated at
                // CD's X.
                double Xg2 = p3.X;
                double k1 = (p1.Y - p2.Y) / (p1.X - p2.X);
                double b1 = p1.Y - k1 * p1.X;
                double Yg2 = (k1 * Xg2 + b1);
                if (p1.X <= Xg2 && p2.X >= Xg2 && Math.Min(p3.Y, p4.Y) <= Yg2 && Math.Max(p3.Y, p4.Y) >= Yg2)
                {
                    return true;
                }
                else
                    return false;
            }

            var k = (p1.Y - p2.Y) / (p1.X - p2.X);  // k для AB
            var k2 = (p3.Y - p4.Y) / (p3.X - p4.X);  //k для CD
            double b = p1.Y - k * p1.X;  //b для AB
            double b2 = p3.Y - k2 * p3.X;  //b для CD

            //k!=k2
            if (k == k2)
            {
                // Equal slopes give no single crossing point.
                return false;
            }
            //Xa выводится Xa=(b2-b)/(k-k2)
            var Xa = (b2 - b) / (k - k2);  // X общей точки

            // The crossing X must lie within both X ranges, from max(p1.X, p3.X) to min(p2.X,
            // p4.X). Example: A(0,0) B(2,2), C(0,2) D(2,0) gives k=1, b=0, k2=-1, b2=2, so
            // Xa=2/2=1, which lies within [0,2], and the result is true.
            if (Xa < Math.Max(p1.X, p3.X) || Xa > Math.Min(p2.X, p4.X))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates an enumeration of <see cref="CurveLoop"/> from contiguous curves
        /// </summary>
        public static IEnumerable<CurveLoop> CreateCurveLoops(List<Curve> sourceCurves)
        {
            // An empty input yields a single null element. As an iterator, the method removes
            // curves from sourceCurves only while the caller enumerates. Each group starts from
            // the first remaining curve and grows at both ends until TryAddToLoop finds no more
            // fits.
            if (!sourceCurves.Any())
                yield return null;
            while (sourceCurves.Any())
            {
                var curvesList = new List<Curve>
                {
                    sourceCurves.First()
                };
                sourceCurves.RemoveAt(0);
                while (TryAddToLoop(sourceCurves, curvesList)) { }

                CurveLoop curveLoop = null;
                try
                {
                    curveLoop = CurveLoop.Create(curvesList);
                }
                catch (Exception) { }  // When the curve could not be created or the points are identical
                // A group that CurveLoop.Create rejects is yielded as null and does not end the
                // enumeration, so consumers must skip nulls.
                yield return curveLoop;
            }
        }

        /// <summary>
        /// Moves at most one curve per call from sourceCurves into targetCurves. A curve is
        /// appended if its start lies within 1e-5 of the chain's end, or prepended if its end lies
        /// within 1e-5 of the chain's start. Curves are never reversed, so a curve pointing the
        /// opposite way is not joined. The method returns right after Remove, so the foreach never
        /// continues over the changed list. It returns false when nothing fits, which ends the
        /// caller's loop.
        /// </summary>
        public static bool TryAddToLoop(List<Curve> sourceCurves, List<Curve> targetCurves)
        {
            var firstCurve = targetCurves.First();
            var lastCurve = targetCurves.Last();
            foreach (var sourceCurve in sourceCurves)
            {
                var newDist = lastCurve.GetEndPoint(1).DistanceTo(sourceCurve.GetEndPoint(0));
                if (newDist < 1e-5)
                {
                    targetCurves.Add(sourceCurve);
                    sourceCurves.Remove(sourceCurve);
                    return true;
                }
                newDist = firstCurve.GetEndPoint(0).DistanceTo(sourceCurve.GetEndPoint(1));
                if (newDist < 1e-5)
                {
                    targetCurves.Insert(0, sourceCurve);
                    sourceCurves.Remove(sourceCurve);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ordering curves by previous end point
        /// </summary>
        /// <remarks>
        /// Order got from first curve in given list
        /// </remarks>
        /// <returns>
        /// The list of ordered curves
        /// </returns>
        public static List<Curve> SortCurvesContiguous(List<Curve> curves)
        {
            // Lists with zero or one curve are returned unchanged.
            if (curves.Count.Equals(0) || curves.Count.Equals(1)) return curves;
            double tol = 1 / 12.0;
            // dist = (1/12)/16 ≈ 0.0052 is the largest gap at which two endpoints still count as
            // joined.
            double dist = tol / 16.0;
            bool firstReversed = false;
            // The list is sorted in place. For each curve, the first later curve that has an
            // endpoint at this curve's end moves into the next slot. It is reversed if its end
            // point was the one that matched, so the chain runs head to tail. The same list
            // instance is returned.
            for (int ii = 0; ii < curves.Count; ii++)
            {
                bool swapCheck = false;
                var p1 = curves[ii].GetEndPoint(1);
                for (int jj = ii + 1; jj < curves.Count; jj++)
                {
                    var p2 = curves[jj].GetEndPoint(0);
                    var distAux = p2.DistanceTo(p1);
                    if (dist > distAux)
                    {
                        if (ii + 1 != jj)
                        {
                            var aux = curves[ii + 1];
                            curves[ii + 1] = curves[jj];
                            curves[jj] = aux;
                        }
                        swapCheck = true;
                        break;
                    }
                    p2 = curves[jj].GetEndPoint(1);
                    distAux = p2.DistanceTo(p1);
                    if (dist > distAux)
                    {
                        if (ii + 1 == jj)
                            curves[ii + 1] = curves[jj].CreateReversed();
                        else
                        {
                            var aux = curves[ii + 1];
                            curves[ii + 1] = curves[jj].CreateReversed();
                            curves[jj] = aux;

                        }
                        swapCheck = true;
                        break;
                    }
                }

                // If the first curve has no successor at its end, it is reversed once, and ii--
                // makes the loop handle index 0 again, so the chain can grow from the curve's
                // other end. firstReversed prevents a second flip.
                if (ii.Equals(0))
                {
                    if (!swapCheck && !firstReversed)
                    {
                        curves[ii] = curves[ii].CreateReversed();
                        firstReversed = true;
                        ii--;
                    }
                }
            }
            return curves;
        }

        /// <summary>
        /// Works in XY against the infinite line through the two points, with an absolute Y
        /// tolerance of 1e-5. Example: for the line (0,0)-(2,4), k=2 and b=0; the point
        /// (1,2.000001) gives diff 1e-6, so the result is true.
        /// </summary>
        public static bool IsPointOnLine(XYZ point, XYZ linePoint1, XYZ linePoint2)
        {
            // Uses slope-intercept form; a vertical line is compared by X instead.
            if (linePoint2.X == linePoint1.X)
                return Math.Abs(point.X - linePoint1.X) < 1e-5;
            double k = (double)(linePoint2.Y - linePoint1.Y) / (double)(linePoint2.X - linePoint1.X);
            double b = linePoint1.Y - k * linePoint1.X;
            double precompt = k * point.X + b;
            double diff = Math.Abs(point.Y - precompt);
            bool flag = diff < 1e-5;
            return flag;
        }

        /// <summary>
        /// Function that executes the operation of trimming the tesselate to Line
        /// </summary>
        /// <remarks>
        /// The operation will be performed only if all curvers are Line
        /// </remarks>
        public static List<Line> TessellateOnLines(this CurveLoop curveLoop)
        {
            // A loop made only of lines is returned as it is, without dropping short edges.
            if (curveLoop.All(x => x is Line))
                return curveLoop.Cast<Line>().ToList();
            // Otherwise every curve is tessellated and the points pass through DistinctXYZ(9). Any
            // point within 0.16404199475065617 of its successor is then dropped cyclically, in the
            // same way as in CreateRegionContour.
            var points = curveLoop.SelectMany(x => x.Tessellate()).DistinctXYZ(9);
            int index = 0;
            while (index < points.Count)
            {
                //  Если это последняя точка, индекс следующей точки равен 0. В противном случае индекс следующей точки увеличивается на 1.
                int secondPointIndex = index.Equals(points.Count - 1) ? 0 : index + 1;
                double distance = points[index].DistanceTo(points[secondPointIndex]);
                if (distance < 0.16404199475065617)
                    points.RemoveAt(secondPointIndex);
                else
                    index++;
            }
            var lines = new List<Line>();
            // The chain is closed from the last point back to the first. A line that cannot be
            // created is skipped, and the other lines are still returned.
            for (int i = 0; i < points.Count; i++)
            {
                int j = i.Equals(points.Count - 1) ? 0 : i + 1;
                try
                {
                    var line = Line.CreateBound(points[i], points[j]);
                    lines.Add(line);
                }
                catch { }
            }
            return lines;
        }
    }
}
