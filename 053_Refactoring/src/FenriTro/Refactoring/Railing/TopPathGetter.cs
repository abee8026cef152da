/*
 * Picks the run of curves that forms the top edge of a frame between the two ends of a railing
 * curve. Run builds vertical lines at the railing's start and end and finds which frame curve each
 * one meets. It then splits the frame list at those two indexes into an inner run and a run that
 * wraps past the end of the list. When the frame has exactly two non-horizontal straight lines,
 * the indexes come from those lines; otherwise returnIndex searches the frame once for each
 * vertical. The comparison helpers round coordinates to a number of decimal digits instead of
 * using a distance tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using CurveConversion = GeometryHelpers;

namespace FenriTro.Refactoring.Railing
{
    public static class TopPathGetter
    {
        /// <summary>
        /// Returns an empty list when both verticals resolve to the same frame index, and otherwise
        /// one of the two runs of curves between the indexes. BaseFrame3d is read as an ordered
        /// loop, so its order decides which curves fall in each run.
        /// </summary>
        public static List<Curve> Run(Document doc, List<Curve> BaseFrame3d, BoundingBoxXYZ bbox, Curve crvRailing)
        {
            iCurve crvR = CurveConversion.ToiCurve(crvRailing);
            // vert1 belongs to the railing's start point and vert2 to its end point, each built
            // from the box's Max.Z and Min.Z; this order decides which result becomes index1r.
            GetVert(bbox, crvR, out Line vert1, out Line vert2);

            iCurve firstLine = null;
            iCurve surondingLine = null;
            int index1 = -1;
            int index2 = -1;
            int cCountLines = 0;
            // Afterwards firstLine/index1 hold the first non-horizontal straight line and
            // surondingLine/index2 the last one, because every later match overwrites the second
            // slot.
            NumerateLines(BaseFrame3d, ref firstLine, ref surondingLine, ref index1, ref index2, ref cCountLines);

            bool isDowShato = cCountLines == 2;
            int index1r = -1; int index2r = -1;
            
            if (isDowShato)
            {
                // Uses the two known lines directly and only decides which of them lies nearer the
                // railing's start.
                GetIndexesByWipe(vert1, vert2, firstLine, surondingLine, index1, index2, out index1r, out index2r);
            }
            else
            {
                // Falls back to a search for each vertical; returnIndex returns 0 when nothing
                // qualifies, so both ends can collapse to 0 and reach the empty return below.
                index1r = returnIndex(doc, vert1, BaseFrame3d);
                index2r = returnIndex(doc, vert2, BaseFrame3d);
            }

            if (index1r == index2r)
            {
                return new List<Curve>();
            }

            List<Curve> topLine = new List<Curve>();
            List<Curve> underTopLine = new List<Curve>();

            // Example for a frame of 8 curves with indexes 2 and 5: underTopLine gets 3 and 4, and
            // the two loops below give topLine 6, 7, 0, 1. The curves at the indexes themselves
            // are left out of both runs.
            underTopLine = GetIndexes(BaseFrame3d, index1r, index2r);
            //from biggest firstIndex
            topLine = new List<Curve>();
            for (int i = Math.Max(index1r, index2r) + 1; i < BaseFrame3d.Count; i++)
            {
                topLine.Add(BaseFrame3d[i]);
            }
            for (int i = 0; i < Math.Min(index1r, index2r); i++)
            {
                topLine.Add(BaseFrame3d[i]);
            }

            //Remove vertical from underTopline and topLine
            if (underTopLine.Count > 0 && new iCurve(underTopLine[0], null).IsVertical(5))
            {
                // Only the first inner curve is dropped, since it touches the lower index; a
                // vertical elsewhere in the run stays.
                underTopLine.RemoveAt(0);
            }
            // Likewise only the last wrapped curve, the one next to the lower index, is checked.
            if (topLine.Count > 0 && new iCurve(topLine[topLine.Count - 1], null).IsVertical(5))
            {
                topLine.RemoveAt(topLine.Count - 1);
            }

            // Picks the wrapped arc when the inner arc is empty or starts lower than the wrapped
            // arc ends. The Z test only runs when topLine is non-empty.
            return underTopLine.Count == 0 ||
                (underTopLine.Count > 0 && topLine.Count > 0 && underTopLine[0].GetEndPoint(0).Z < topLine[topLine.Count - 1].GetEndPoint(1).Z) ? topLine : underTopLine;
        }

        /// <summary>
        /// Only vert1 is used. The line whose start point lies nearer vert1's start in plan (after
        /// Z00 on both points) becomes index1r, and the other becomes index2r. A tie goes to the
        /// else branch and swaps the order.
        /// </summary>
        private static void GetIndexesByWipe(Line vert1, Line vert2, iCurve firstLine, iCurve surondingLine, int index1, int index2, out int index1r, out int index2r)
        {
            XYZ xyzFirst = CurveConversion.Z00(firstLine.StartPoint());
            XYZ xyzSuronding = CurveConversion.Z00(surondingLine.StartPoint());
            XYZ xyzVert = CurveConversion.Z00(CurveConversion.ToiCurve(vert1).StartPoint());

            if (xyzVert.DistanceTo(xyzFirst) < xyzVert.DistanceTo(xyzSuronding))
            {
                index1r = index1;
                index2r = index2;
            }
            else
            {
                index1r = index2;
                index2r = index1;
            }
        }

        /// <summary>
        /// Counts straight lines that are not horizontal at tolerance 0.001 and skips arcs and
        /// other non-line curves. With a single match, surondingLine stays null and index2 stays
        /// -1.
        /// </summary>
        private static void NumerateLines(
            List<Curve> lines,
            ref iCurve firstLine,
            ref iCurve surondingLine,
            ref int firstIndex,
            ref int surondingIndex,
            ref int cCountLines)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                iCurve Ic = CurveConversion.ToiCurve(lines[i]);
                if (!Ic.isLine())
                {
                    continue;
                }
                if (Ic.IsHorizontal(0.001))
                {
                    continue;
                }
                else
                {
                    if (cCountLines == 0)
                    {
                        firstLine = Ic.Clone() as iCurve;
                        firstIndex = i;
                    }
                    else
                    {
                        surondingLine = Ic.Clone() as iCurve;
                        surondingIndex = i;
                    }
                    cCountLines++;
                }
            }
        }

        /// <summary>
        /// Both lines are bounded, so they only reach from the box's Max.Z to its Min.Z height at
        /// each end point.
        /// </summary>
        private static void GetVert(BoundingBoxXYZ bbox, iCurve start, out Line vert1, out Line vert2)
        {
            var p1 = CurveConversion.ZUpp(start.StartPoint(), bbox.Max.Z);
            var p2 = CurveConversion.ZUpp(start.StartPoint(), bbox.Min.Z);
            vert1 = Line.CreateBound(p1, p2);

            var p3 = CurveConversion.ZUpp(start.EndPoint(), bbox.Max.Z);
            var p4 = CurveConversion.ZUpp(start.EndPoint(), bbox.Min.Z);
            vert2 = Line.CreateBound(p3, p4);
        }
        /// <summary>
        /// Returns the curves strictly between the two indexes, in either argument order; adjacent
        /// or equal indexes give an empty list.
        /// </summary>
        private static List<Curve> GetIndexes(List<Curve> alllCurve, int index1, int index2)
        {
            List<Curve> taklines = new List<Curve>();
            int b = Math.Min(index1, index2) + 1;
            int e = Math.Max(index1, index2);
            for (int i = b; i < e; i++)
            {
                taklines.Add(alllCurve[i]);
            }
            return taklines;
        }

        /// <summary>
        /// Returns the index of the frame curve that the vertical meets highest, scanning from the
        /// first curve that is neither horizontal nor a Hermite spline. A curve becomes a candidate
        /// only when its closest point reaches the smallest distance to the vertical found so far,
        /// and among candidates the greatest Z wins. A curve that is not a candidate but intersects
        /// the vertical ends the search at once. Returns 0 when no curve is chosen.
        /// </summary>
        public static int returnIndex(Document doc, Line vertLine1, List<Curve> BaseFrame3D)
        {
            int targetIndex = 0;
            IList<ClosestPointsPairBetweenTwoCurves> points;
            // top starts at the first non-horizontal, non-Hermite curve and later follows the
            // chosen curve; it is read again only in the tie check.
            int index = getMaxFirstIndex(BaseFrame3D);
            Curve top = BaseFrame3D[index];
            points = new List<ClosestPointsPairBetweenTwoCurves>();

            // maxZ starts at 0, and minOfMaxZ starts at 50000, which the loop treats as no
            // distance recorded yet.
            double maxZ = 0;
            double minOfMaxZ = 50000;

            try
            {
                // The projected points from this first probe are not read later. Only whether any
                // were found matters, because that decides the starting maxZ below, and an
                // exception here counts as finding none.
                if (!(bool)CurveConversion.ToiCurve(top).IsCollinear(CurveConversion.ToiCurve(vertLine1), 0.1))
                {
                    var fromTopCrv = CurveConversion.ToiCurve(top).CurveUp(0, string.Empty);
                    fromTopCrv.ComputeClosestPoints(vertLine1, true, false, false, out points);

                    if (points != null && points.Count != 0)
                    {
                        for (int i = 0; i < points.Count; i++)
                        {
                            IntersectionResult inp = top.Project(points[i].XYZPointOnFirstCurve);
                            points[i].XYZPointOnFirstCurve = inp.XYZPoint;
                        }
                    }
                }
            }
            catch (Exception)
            {
                points = null;
            }
            // With no points, or when the first frame curve has an end point on the vertical in
            // plan (5 digits), maxZ starts at that curve's lower end Z, so later curves must reach
            // at least that height; otherwise it stays 0.
            if (points == null || points.Count == 0)
            {
                maxZ = Math.Min(BaseFrame3D[0].GetEndPoint(0).Z, BaseFrame3D[0].GetEndPoint(1).Z);
            }
            else if (   XYCompare(BaseFrame3D[0].GetEndPoint(0), vertLine1.Origin, 5) ||
                        XYCompare(BaseFrame3D[0].GetEndPoint(1), vertLine1.Origin, 5))
            {
               maxZ =  Math.Min(BaseFrame3D[0].GetEndPoint(0).Z, BaseFrame3D[0].GetEndPoint(1).Z);
            }
            
            // Horizontal curves and Hermite splines are never chosen, even when they meet the
            // vertical.
            for (int i = index; i < BaseFrame3D.Count; i++)
            {
                if (     (GetiCurve(BaseFrame3D[i]).IsHorizontal(0.001)) || GetiCurve(BaseFrame3D[i]).isHermiteSpline())
                {
                    continue;
                }
                else
                {
                    bool isHaveInteresection = false;

                    isHaveInteresection = IsIntersecting(vertLine1, BaseFrame3D[i]);

                    points = new List<ClosestPointsPairBetweenTwoCurves>();

                    bool hasPoints = false;

                    // Lines parallel or opposite to the vertical, compared by direction rounded to
                    // 10 digits, get no closest points and can only be picked through the
                    // intersection branch.
                    if (!(BaseFrame3D[i] is Line) ||
                        (!XYZCompare(vertLine1.Direction.Normalize(), ((Line)BaseFrame3D[i]).Direction.Normalize(), 10) &&
                         !XYZCompare(vertLine1.Direction.Normalize(), ((Line)BaseFrame3D[i]).Direction.Negate().Normalize(), 10)))
                    {
                        var fromTopCrv = CurveConversion.ToiCurve(BaseFrame3D[i]).CurveUp(0, string.Empty);
                        fromTopCrv.ComputeClosestPoints(vertLine1, true, false, false, out points);

                        if (points != null && points.Count != 0)
                        {
                            for (int j = 0; j < points.Count; j++)
                            {
                                IntersectionResult inp = BaseFrame3D[i].Project(points[j].XYZPointOnFirstCurve);
                                points[j].XYZPointOnFirstCurve = inp.XYZPoint;

                                // minOfMaxZ is a running minimum across all curves, not per curve,
                                // so hasPoints means this curve is at least as close to the
                                // vertical as every earlier candidate. Example: distances 0.3 and
                                // then 0.5 leave minOfMaxZ at 0.3, and the second curve is not a
                                // candidate.
                                if (minOfMaxZ == 50000)
                                {
                                    minOfMaxZ = vertLine1.Distance(inp.XYZPoint);
                                    hasPoints = true;
                                }
                                else if (minOfMaxZ >= vertLine1.Distance(inp.XYZPoint))
                                {
                                    minOfMaxZ = vertLine1.Distance(inp.XYZPoint);
                                    hasPoints = true;
                                }
                            }
                        }
                    }

                    if (hasPoints)
                    {
                        if (points != null && points.Count != 0)
                        {
                            double zMax = points[0].XYZPointOnFirstCurve.Z;
                            int count = points.Count - 1;

                            for (int j = 0; j <= count; j++)
                            {
                                zMax = Math.Max(zMax, points[j].XYZPointOnFirstCurve.Z);
                            }

                            // On an equal height the earlier choice is kept when its lower end
                            // lies below this curve's lower end, so ties go to the lower-lying
                            // curve.
                            if (maxZ == zMax)
                            {
                                if (Math.Min(top.GetEndPoint(0).Z, top.GetEndPoint(1).Z) <
                                    Math.Min(BaseFrame3D[i].GetEndPoint(0).Z, BaseFrame3D[i].GetEndPoint(1).Z))
                                {
                                    continue;
                                }
                            }
                            // After this step zMax equals maxZ only when this curve reached or
                            // beat the best height so far, so it replaces the current choice.
                            maxZ = Math.Max(zMax, maxZ);

                            if (zMax == maxZ)
                            {
                                targetIndex = i;
                                top = BaseFrame3D[i];
                            }
                        }
                    }
                    else if (isHaveInteresection)
                    {
                        // Returns immediately, so curves after this one are not examined even if
                        // they would rise higher.
                        targetIndex = i;
                        top = BaseFrame3D[i];
                        return targetIndex;
                    }
                }
            }
            return targetIndex;
        }

        /// <summary>
        /// Counts only the Overlap and Equal results of Curve.Intersect as a hit; every other
        /// result does not.
        /// </summary>
        internal static bool IsIntersecting(Curve vertLine1, Curve currentCurve)
        {
            IntersectionResultArray results = null;
            SetComparisonResult result = vertLine1.Intersect(currentCurve, out results);
            bool isHaveInteresection = result == SetComparisonResult.Overlap || result == SetComparisonResult.Equal;
            return isHaveInteresection;
        }

        /// <summary>
        /// Returns the first index, not the largest, of a curve that is neither horizontal nor a
        /// Hermite spline, and 0 when there is none or the list is empty.
        /// </summary>
        private static int getMaxFirstIndex(List<Curve> BaseFrame3D)
        {
            int index = 0;
            for (int i = 0; i < BaseFrame3D.Count; i++)
            {
                if (!CurveConversion.ToiCurve(BaseFrame3D[i]).IsHorizontal(0.001) && 
                    !CurveConversion.ToiCurve(BaseFrame3D[i]).isHermiteSpline())
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Rounds each coordinate to znak digits and compares the results exactly, so close values
        /// near a rounding boundary can differ: at 10 digits, 0.00000000004 rounds to 0 and
        /// 0.00000000006 rounds to 0.0000000001.
        /// </summary>
        public static bool XYZCompare(XYZ p1, XYZ p2, int znak = 10)
        {
            var isEqual =
            Math.Round(p1.X, znak) == Math.Round(p2.X, znak) &&
            Math.Round(p1.Y, znak) == Math.Round(p2.Y, znak) &&
            Math.Round(p1.Z, znak) == Math.Round(p2.Z, znak);

            return isEqual;
        }

        private static iCurve GetiCurve(Curve cur)
        {
            return CurveConversion.ToiCurve(cur);
        }

        /// <summary>
        /// Ignores Z in both modes. With isCalculateWithDistance set, the plan distance after Z00
        /// must be below epsln; otherwise X and Y are rounded to znak digits.
        /// </summary>
        public static bool XYCompare(XYZ p1, XYZ p2, int znak = 10, bool isCalculateWithDistance = false, double epsln = 0.01)
        {
            if (isCalculateWithDistance)
            {
                if (CurveConversion.Z00(p1).DistanceTo(CurveConversion.Z00(p2)) < epsln)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // eps is half a unit of the next digit and is added to both values before
                // rounding: for znak 5 it is 0.000005, so the rounding boundary shifts by the same
                // amount for both points.
                double eps = 5 * (double)Math.Pow(10, -znak - 1);
                var isEqual =
                Math.Round(p1.X + eps, znak) == Math.Round(p2.X + eps, znak) &&
                Math.Round(p1.Y + eps, znak) == Math.Round(p2.Y + eps, znak);
                return isEqual;
            }
        }
    }
}
