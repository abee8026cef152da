/*
 * Offsets and rebuilds Revit curve loops in the XY plane. OffsetCurveLoop first tries Revit's
 * CurveLoop.CreateViaOffset. If that fails, it inflates the loop's vertices with Clipper2, and as
 * a last resort it returns the input loop unchanged. CurveLoopBuilding regroups loops into nests
 * through ExporterIFCUtils.SortCurveLoops, rebuilds a loop as straight segments after collapsing
 * near-coincident vertices, joins loose curves end to start, and builds a rotated rectangle with
 * whole-number extents around a set of loops. The nested cache classes keep lazily created
 * delegates in static fields, so each LINQ call site reuses one delegate instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Clipper2Lib;

internal static partial class CurveLoopOffsetter
{
    /// <summary>
    /// Offsets a loop by distance, with positiveNormal choosing the direction: Revit receives +Z or
    /// -Z as the offset normal, and the Clipper fallback receives distance or -distance. The
    /// result, in order of preference, is Revit's offset loop, a polyline loop built from Clipper
    /// output, or the very loop object passed in when both attempts throw or yield nothing.
    /// </summary>
    public static Autodesk.Revit.DB.CurveLoop OffsetCurveLoop(this Autodesk.Revit.DB.CurveLoop loop, double distance, bool positiveNormal)
    {
        Autodesk.Revit.DB.CurveLoop result = null;
        try
        {
            result = Autodesk.Revit.DB.CurveLoop.CreateViaOffset(loop, distance, positiveNormal ? Autodesk.Revit.DB.XYZ.BasisZ : Autodesk.Revit.DB.XYZ.BasisZ.Negate());
        }
        catch
        {
        }

        // Revit's result is accepted only if it holds at least one curve; otherwise control moves
        // to the Clipper path.
        if (result != null && result.Any())
        {
            return result;
        }
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> points;
        Clipper2Lib.PathsD inflated;
        int index, next;
        // Flattens each curve into XYZ points and groups them by a three-double key, keeping one
        // point per group. Each kept point becomes a Clipper PointD. Order of first appearance is
        // preserved because GroupBy yields groups in the order their keys first occur.
        System.Collections.Generic.List<Clipper2Lib.PointD> pathPoints = loop.SelectMany(CurveLoopOffsetter.OffsetDelegateCache.CurveToPoints ?? (CurveLoopOffsetter.OffsetDelegateCache.CurveToPoints = new System.Func<Autodesk.Revit.DB.Curve, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>>(CurveLoopOffsetter.OffsetDelegateCache.Instance.ns))).ToList().GroupBy(CurveLoopOffsetter.OffsetDelegateCache.PointToKey ?? (CurveLoopOffsetter.OffsetDelegateCache.PointToKey = new System.Func<Autodesk.Revit.DB.XYZ, Triple<double, double, double>>(CurveLoopOffsetter.OffsetDelegateCache.Instance.ns))).Select(CurveLoopOffsetter.OffsetDelegateCache.GroupToPoint ?? (CurveLoopOffsetter.OffsetDelegateCache.GroupToPoint = new System.Func<System.Linq.IGrouping<Triple<double, double, double>, Autodesk.Revit.DB.XYZ>, Autodesk.Revit.DB.XYZ>(CurveLoopOffsetter.OffsetDelegateCache.Instance.ns))).ToList().Select(CurveLoopOffsetter.OffsetDelegateCache.PointToPointD ?? (CurveLoopOffsetter.OffsetDelegateCache.PointToPointD = new System.Func<Autodesk.Revit.DB.XYZ, Clipper2Lib.PointD>(CurveLoopOffsetter.OffsetDelegateCache.Instance.uh))).ToList();
        // The loop becomes a single closed path for Clipper.
        Clipper2Lib.PathsD sourcePaths = new Clipper2Lib.PathsD(new System.Collections.Generic.List<Clipper2Lib.PathD> { new Clipper2Lib.PathD(pathPoints) });
        // Clipper has no normal, so the direction flag is folded into the sign; for polygons a
        // positive delta grows the shape and a negative one shrinks it.
        distance = positiveNormal ? distance : -distance;
        try
        {
            // Uses miter joins with a miter limit of 2, so corners that would reach past twice the
            // offset are squared off. Ends are treated as closed polygons, with 8 decimal places
            // of precision.
            inflated = Clipper2Lib.Clipper.InflatePaths(sourcePaths, distance, Clipper2Lib.JoinType.Miter, Clipper2Lib.EndType.Polygon, 2.0, 8);
            if (inflated.Any())
            {
                // Only the first output path is used; any further polygons produced by the
                // inflation are dropped.
                points = inflated.First().Select(CurveLoopOffsetter.OffsetDelegateCache.PointDToPoint ?? (CurveLoopOffsetter.OffsetDelegateCache.PointDToPoint = new System.Func<Clipper2Lib.PointD, Autodesk.Revit.DB.XYZ>(CurveLoopOffsetter.OffsetDelegateCache.Instance.ns))).ToList();
                // Collapses consecutive vertices closer than UnitConstants.ScaleTolerance,
                // including the wrap from the last vertex back to the first. index only advances
                // when a neighbour is kept, so a run A, A', A'' all within tolerance is reduced to
                // A by repeated removals at index+1. A single remaining point is compared with
                // itself and removed, leaving the list empty.
                index = 0;
                while (index < points.Count)
                {
                    next = index.Equals(points.Count - 1) ? 0 : index + 1;
                    if (points[index].DistanceTo(points[next]) < UnitConstants.ScaleTolerance)
                    {
                        points.RemoveAt(next);
                    }
                    else
                    {
                        index++;
                    }
                }
                // At least four vertices are needed; with three or fewer, result stays null and
                // the original loop is returned below.
                if (points.Count > 3)
                {
                    result = new Autodesk.Revit.DB.CurveLoop();
                    // Joins each vertex to the next and the last back to the first, so the loop is
                    // closed by construction.
                    for (int start = 0; start < points.Count; start++)
                    {
                        int end = start.Equals(points.Count - 1) ? 0 : start + 1;
                        Autodesk.Revit.DB.Curve segment = Autodesk.Revit.DB.Line.CreateBound(points[start], points[end]);
                        result.Append(segment);
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }

        // Also reached when the Clipper step threw, because the exception is discarded and result
        // keeps whatever value it had before.
        if (result == null || !result.Any())
        {
            result = loop;
        }

        return result;
    }

    [System.Serializable]
    private sealed partial class OffsetDelegateCache
    {
        /// <summary>
        /// Each static delegate field starts null and is filled on first use at its call site with
        /// a delegate bound to Instance, so later calls reuse it instead of allocating a new one.
        /// </summary>
        public static System.Func<Autodesk.Revit.DB.Curve, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>> CurveToPoints;

        public static System.Func<Autodesk.Revit.DB.XYZ, Triple<double, double, double>> PointToKey;

        public static System.Func<System.Linq.IGrouping<Triple<double, double, double>, Autodesk.Revit.DB.XYZ>, Autodesk.Revit.DB.XYZ> GroupToPoint;

        public static System.Func<Autodesk.Revit.DB.XYZ, Clipper2Lib.PointD> PointToPointD;

        public static System.Func<Clipper2Lib.PointD, Autodesk.Revit.DB.XYZ> PointDToPoint;

        /// <summary>
        /// Single shared target for all the cached delegates in this class.
        /// </summary>
        public static readonly CurveLoopOffsetter.OffsetDelegateCache Instance = new CurveLoopOffsetter.OffsetDelegateCache
        ();

        public OffsetDelegateCache()
        {
        }
    }
}

internal static partial class CurveLoopBuilding
{
    private sealed partial class CentroidAngleContext
    {
        /// <summary>
        /// Average X and Y of the input points with Z forced to 0; it is also the pivot for the
        /// final rotation.
        /// </summary>
        public Autodesk.Revit.DB.XYZ Centroid;

        /// <summary>
        /// Angle in radians from Atan2, in the range -π to π, measured from the centroid to the
        /// chosen point.
        /// </summary>
        public double Angle;
    }

    [System.Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Same lazy per-call-site delegate cache as in CurveLoopOffsetter, here serving the
        /// grouping and bounding-rectangle pipelines.
        /// </summary>
        public static System.Func<Autodesk.Revit.DB.CurveLoop, System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop>> LoopToPair;

        public static System.Func<System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop>, Autodesk.Revit.DB.CurveLoop> PairToLoop;

        public static System.Func<Autodesk.Revit.DB.CurveLoop, bool> IsLoopOpen;

        public static System.Func<System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop>, bool> IsNonEmptyGroup;

        public static System.Func<Autodesk.Revit.DB.Curve, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>> CurveEndpoints;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> XCoordinate;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> YCoordinate;

        public static System.Func<Autodesk.Revit.DB.Face, bool> FaceFilter;

        public static System.Func<Autodesk.Revit.DB.PlanarFace, bool> PlanarFaceFilter;

        public static System.Func<Autodesk.Revit.DB.PlanarFace, double> PlanarFaceArea;

        public static System.Func<Autodesk.Revit.DB.Curve, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>> CurvePoints;

        public static System.Func<Autodesk.Revit.DB.CurveLoop, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>> LoopPoints;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> AverageX;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> AverageY;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> MinX;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> MaxX;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> MinY;

        public static System.Func<Autodesk.Revit.DB.XYZ, double> MaxY;

        public static readonly CurveLoopBuilding.DelegateCache Instance = new CurveLoopBuilding.DelegateCache
        ();

        public DelegateCache()
        {
        }
    }

    private sealed partial class ShiftContext
    {
        /// <summary>
        /// Set from CleanCurveLoop's offset argument before the context's point extraction runs.
        /// </summary>
        public double Offset;

        public System.Func<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ> PointMapper;
    }

    /// <summary>
    /// Splits loops into groups as ExporterIFCUtils.SortCurveLoops arranges them, then maps each
    /// sorted loop back to a pair. A sorted loop matches a pair when its rounded exact length
    /// equals that of pair.Item2 and at least one of its curves relates to one of Item2's curves as
    /// Equal. The matching pair contributes its Item1 to the group.
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop>> GroupLoopsByNesting(System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop> loops)
    {
        bool found;
        System.Func<Autodesk.Revit.DB.CurveLoop, System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop>> toPair = CurveLoopBuilding.DelegateCache.LoopToPair ?? (CurveLoopBuilding.DelegateCache.LoopToPair = new System.Func<Autodesk.Revit.DB.CurveLoop, System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop>>(CurveLoopBuilding.DelegateCache.Instance.ot));
        System.Func<System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop>, Autodesk.Revit.DB.CurveLoop> toLoop = CurveLoopBuilding.DelegateCache.PairToLoop ?? (CurveLoopBuilding.DelegateCache.PairToLoop = new System.Func<System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop>, Autodesk.Revit.DB.CurveLoop>(CurveLoopBuilding.DelegateCache.Instance.ot));
        System.Func<System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop>, bool> nonEmpty = CurveLoopBuilding.DelegateCache.IsNonEmptyGroup ?? (CurveLoopBuilding.DelegateCache.IsNonEmptyGroup = new System.Func<System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop>, bool>(CurveLoopBuilding.DelegateCache.Instance.ot));
        System.Collections.Generic.List<System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop>> pairs = loops.Select(toPair).ToList();
        System.Collections.Generic.List<System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop>> groups = new System.Collections.Generic.List<System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop>>();
        // Groups rejected by the filter are skipped, so the output may hold fewer groups than
        // SortCurveLoops returned; group order follows its output.
        foreach (System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop> sortedGroup in ExporterIFCUtils.SortCurveLoops(pairs.Select(toLoop).ToList()).Where(nonEmpty).ToList())
        {
            System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop> group = new System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop>();
            foreach (Autodesk.Revit.DB.CurveLoop sortedLoop in sortedGroup)
            {
                found = false;
                foreach (System.ValueTuple<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.CurveLoop> pair in pairs)
                {
                    if (found)
                    {
                        break;
                    }
                    // Both lengths are rounded with CurveSampling.RoundTo at 9 before comparing. A
                    // length match alone is not enough: a curve must also relate as Equal.
                    double sortedLength = CurveSampling.RoundTo(sortedLoop.GetExactLength(), 9);
                    double pairLength = CurveSampling.RoundTo(pair.Item2.GetExactLength(), 9);
                    if (sortedLength.Equals(pairLength))
                    {
                        foreach (Autodesk.Revit.DB.Curve sortedCurve in sortedLoop)
                        {
                            if (found)
                            {
                                break;
                            }
                            foreach (Autodesk.Revit.DB.Curve pairCurve in pair.Item2)
                            {
                                // The first pair that passes both tests wins, and found stops the
                                // curve and pair loops, so a sorted loop adds at most one entry. A
                                // sorted loop with no match adds nothing, and one pair can appear
                                // in several groups if it matches loops in each.
                                if (IntersectionInvoker.RelateTo(sortedCurve, pairCurve).Equals(Autodesk.Revit.DB.SetComparisonResult.Equal))
                                {
                                    found = true;
                                    group.Add(pair.Item1);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // A group is added even if none of its loops matched, so empty lists can appear in the
            // result.
            groups.Add(group);
        }
        return groups;
    }

    /// <summary>
    /// Rebuilds a loop from straight lines between its points after removing near-duplicate
    /// neighbours, and returns null when the rebuilt loop is open. Points come from each curve
    /// through the context's method, which holds the offset.
    /// </summary>
    public static Autodesk.Revit.DB.CurveLoop CleanCurveLoop(Autodesk.Revit.DB.CurveLoop loop, double offset)
    {
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> points;
        int index;
        CurveLoopBuilding.ShiftContext context = new CurveLoopBuilding.ShiftContext();
        context.Offset = offset;
        points = loop.SelectMany(new System.Func<Autodesk.Revit.DB.Curve, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>>(context.pd)).ToList();
        index = 0;
        // Same wrap-around collapse as in OffsetCurveLoop: a vertex within
        // UnitConstants.ScaleTolerance of its successor removes that successor, and the last point
        // is checked against the first.
        while (index < points.Count)
        {
            int next = index.Equals(points.Count - 1) ? 0 : index + 1;
            if (points[index].DistanceTo(points[next]) < UnitConstants.ScaleTolerance)
            {
                points.RemoveAt(next);
            }
            else
            {
                index++;
            }
        }
        Autodesk.Revit.DB.CurveLoop result = new Autodesk.Revit.DB.CurveLoop();
        for (int start = 0; start < points.Count; start++)
        {
            int end = start.Equals(points.Count - 1) ? 0 : start + 1;
            // A failing CreateBound or Append only drops that segment. A gap left this way usually
            // makes the loop open, and the method then returns null.
            try
            {
                Autodesk.Revit.DB.Curve segment = Autodesk.Revit.DB.Line.CreateBound(points[start], points[end]);
                result.Append(segment);
            }
            catch
            {
            }
        }
        if (!result.IsOpen())
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// Returns a CurveLoopEnumerator holding the given list; that type's enumeration decides how
    /// loops are formed, and this method does not walk the curves itself.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.CurveLoop> ChainCurvesIntoLoops(System.Collections.Generic.List<Autodesk.Revit.DB.Curve> curves)
    {
        return new CurveLoopBuilding.CurveLoopEnumerator(-2)
        {
            pi = curves
        };
    }

    /// <summary>
    /// Extends chain by at most one curve taken from remaining and returns true, or returns false
    /// when no curve touches either end. A curve joins at the tail when its start lies within
    /// 0.00001 of the chain's end, or at the head when its end meets the chain's start. Curves are
    /// never reversed, so one facing the wrong way is not picked up. chain must be non-empty
    /// because First and Last throw otherwise.
    /// </summary>
    public static bool TryAppendConnectedCurve(System.Collections.Generic.List<Autodesk.Revit.DB.Curve> remaining, System.Collections.Generic.List<Autodesk.Revit.DB.Curve> chain)
    {
        Autodesk.Revit.DB.Curve first = chain.First();
        Autodesk.Revit.DB.Curve last = chain.Last();
        // Iterates a copy so that removing the found curve from remaining does not disturb the
        // enumeration.
        foreach (Autodesk.Revit.DB.Curve curve in remaining.ToList())
        {
            if (last.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < 0.00001)
            {
                chain.Add(curve);
                remaining.Remove(curve);
                return true;
            }
            if (first.GetEndPoint(0).DistanceTo(curve.GetEndPoint(1)) < 0.00001)
            {
                chain.Insert(0, curve);
                remaining.Remove(curve);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a rectangle around all points of the loops, aligned to the direction from the
    /// centroid to one chosen point, with edges snapped outward to whole units. The rectangle is
    /// formed in the rotated frame, then turned by -Angle about the centroid, and lies at Z = 0. An
    /// empty point set makes Average throw InvalidOperationException.
    /// </summary>
    public static Autodesk.Revit.DB.CurveLoop BuildOrientedBoundingLoop(System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop> loops, double tolerance)
    {
        CurveLoopBuilding.CentroidAngleContext context = new CurveLoopBuilding.CentroidAngleContext();
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> points = loops.SelectMany(CurveLoopBuilding.DelegateCache.LoopPoints ?? (CurveLoopBuilding.DelegateCache.LoopPoints = new System.Func<Autodesk.Revit.DB.CurveLoop, System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.XYZ>>(CurveLoopBuilding.DelegateCache.Instance.uk))).ToList();
        context.Centroid = new Autodesk.Revit.DB.XYZ(points.Average(CurveLoopBuilding.DelegateCache.AverageX ?? (CurveLoopBuilding.DelegateCache.AverageX = new System.Func<Autodesk.Revit.DB.XYZ, double>(CurveLoopBuilding.DelegateCache.Instance.ov))), points.Average(CurveLoopBuilding.DelegateCache.AverageY ?? (CurveLoopBuilding.DelegateCache.AverageY = new System.Func<Autodesk.Revit.DB.XYZ, double>(CurveLoopBuilding.DelegateCache.Instance.ow))), 0.0);
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> corners;
        Autodesk.Revit.DB.CurveLoop result;
        // The point ranked last by the context's ordering key sets the rectangle's orientation.
        Autodesk.Revit.DB.XYZ farthest = points.OrderBy(new System.Func<Autodesk.Revit.DB.XYZ, double>(context.nx)).Last();
        context.Angle = System.Math.Atan2(farthest.Y - context.Centroid.Y, farthest.X - context.Centroid.X);
        System.Collections.Generic.List<Autodesk.Revit.DB.XYZ> rotated = points.Select(new System.Func<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ>(context.ui)).ToList();
        double left, right, bottom, top;
        double minX = rotated.Min(CurveLoopBuilding.DelegateCache.MinX ?? (CurveLoopBuilding.DelegateCache.MinX = new System.Func<Autodesk.Revit.DB.XYZ, double>(CurveLoopBuilding.DelegateCache.Instance.ox)));
        double maxX = rotated.Max(CurveLoopBuilding.DelegateCache.MaxX ?? (CurveLoopBuilding.DelegateCache.MaxX = new System.Func<Autodesk.Revit.DB.XYZ, double>(CurveLoopBuilding.DelegateCache.Instance.oy)));
        double minY = rotated.Min(CurveLoopBuilding.DelegateCache.MinY ?? (CurveLoopBuilding.DelegateCache.MinY = new System.Func<Autodesk.Revit.DB.XYZ, double>(CurveLoopBuilding.DelegateCache.Instance.oz)));
        double maxY = rotated.Max(CurveLoopBuilding.DelegateCache.MaxY ?? (CurveLoopBuilding.DelegateCache.MaxY = new System.Func<Autodesk.Revit.DB.XYZ, double>(CurveLoopBuilding.DelegateCache.Instance.pa)));
        // Extents snap outward to integers in the rotated frame; for example, minX 2.3 and maxX
        // 7.1 give 2 and 8. If every rotated X (or Y) value is the same integer, both sides
        // coincide and Line.CreateBound throws.
        left = System.Math.Floor(minX);
        right = System.Math.Ceiling(maxX);
        bottom = System.Math.Floor(minY);
        top = System.Math.Ceiling(maxY);
        // Corners run counterclockwise seen from +Z; the modulo index below closes the loop from
        // the last corner back to the first.
        corners = new System.Collections.Generic.List<Autodesk.Revit.DB.XYZ>
        {
            new Autodesk.Revit.DB.XYZ(left, bottom, 0.0),
            new Autodesk.Revit.DB.XYZ(right, bottom, 0.0),
            new Autodesk.Revit.DB.XYZ(right, top, 0.0),
            new Autodesk.Revit.DB.XYZ(left, top, 0.0)
        };
        result = new Autodesk.Revit.DB.CurveLoop();
        double rotation;
        Autodesk.Revit.DB.Transform transform;
        for (int corner = 0; corner < corners.Count; corner++)
        {
            Autodesk.Revit.DB.XYZ start = corners[corner];
            Autodesk.Revit.DB.XYZ end = corners[(corner + 1) % corners.Count];
            Autodesk.Revit.DB.Line edge = Autodesk.Revit.DB.Line.CreateBound(start, end);
            result.Append(edge);
        }
        rotation = -context.Angle;
        // Rotation is about the Z axis through the centroid, so only X and Y change.
        transform = Autodesk.Revit.DB.Transform.CreateRotationAtPoint(new Autodesk.Revit.DB.XYZ(0.0, 0.0, 1.0), rotation, context.Centroid);
        result = Autodesk.Revit.DB.CurveLoop.CreateViaTransform(result, transform);
        return result;
    }

    /// <summary>
    /// Rotates counterclockwise by angle (radians) about center in the XY plane and sets Z to 0;
    /// for example, (1, 0) rotated about the origin by π/2 gives (0, 1). The input point's Z is
    /// ignored.
    /// </summary>
    private static Autodesk.Revit.DB.XYZ RotatePoint(Autodesk.Revit.DB.XYZ point, Autodesk.Revit.DB.XYZ center, double angle)
    {
        double x = center.X + (point.X - center.X) * System.Math.Cos(angle) - (point.Y - center.Y) * System.Math.Sin(angle);
        double y = center.Y + (point.X - center.X) * System.Math.Sin(angle) + (point.Y - center.Y) * System.Math.Cos(angle);
        return new Autodesk.Revit.DB.XYZ(x, y, 0.0);
    }
}
