/*
 * Builds railing paths along a set of Revit walls and creates the railings from them. The
 * constructor wraps each wall in a WallMetering and computes its face points, join-edge parameters
 * and path curves, splitting ellipses into arcs. With joining on, CreateLoops chains the curves
 * into loops; otherwise each height path curve becomes its own PathLoop. The loops are then
 * reoriented, turned into railings by MakeRailings, and checked for overlaps.
 * FilterPathLoopsExtents trims _offsetEnd from the free ends of an open loop, using
 * IsCurveParallelToWall, which counts over pathLoops, so loops must be built before it runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteRailing.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PasteRailing.MainLogic
{
    partial class RailingWalls
    {
        /// <summary>
        /// One entry per wall whose WallMetering was built without throwing; walls that failed are
        /// absent here.
        /// </summary>
        public List<WallMetering> WallMeteringList;
        /// <summary>
        /// Filled in the constructor either by CreateLoops or one loop per curve, then replaced by
        /// its reoriented form; IsCurveParallelToWall counts over this list.
        /// </summary>
        private List<PathLoop> pathLoops;
        public List<(Railing, List<long>, List<long>)> railingsInfo;
        /// <summary>
        /// A wall whose WallMetering constructor throws is added both here and to
        /// zero_railing_wall_ids.
        /// </summary>
        public List<ElementId> failed_build_railing_wall_ids;
        public List<ElementId> zero_railing_wall_ids;
        public List<ElementId> warning_overlay_railings;
        private Document _doc;
        private RailingType _railingType;
        private double _offsetPath;
        private double _offsetEnd;
        private bool _joinRailing;

        public RailingWalls(List<Wall> walls, WallRailingOptions wallRailingOptions)
        {
            this.WallMeteringList = new List<WallMetering>();
            this.pathLoops = new List<PathLoop>();
            this.railingsInfo = new List<(Railing, List<long>, List<long>)>();
            this.failed_build_railing_wall_ids = new List<ElementId>();
            this.zero_railing_wall_ids = new List<ElementId>();
            this.warning_overlay_railings = new List<ElementId>();
            this._doc = wallRailingOptions.Document;
            // The cast gives null when the element for the stored unique id is not a RailingType.
            this._railingType = wallRailingOptions.Document.GetElement(wallRailingOptions.RailingTypeUniqueId) as RailingType;
            this._offsetPath = wallRailingOptions.OffsetPath;
            this._offsetEnd = wallRailingOptions.OffsetEnd;
            this._joinRailing = wallRailingOptions.JoinRailing;
            // The option fields are assigned before this loop, so a WallMetering that reads them
            // through this sees their final values.
            foreach (Wall wall in walls)
            {
                try
                {
                    WallMetering wallMetering = new WallMetering(wall, this);
                    this.WallMeteringList.Add(wallMetering);
                }
                catch (Exception ex)
                {
                    failed_build_railing_wall_ids.Add(wall.Id);
                    zero_railing_wall_ids.Add(wall.Id);
                }
            }
            foreach (WallMetering wallMetering1 in this.WallMeteringList)
            {
                // The extra face-point filter is applied only when railings are not joined.
                wallMetering1.FacePoints = !this._joinRailing ? GeometryFunctions.ExtraFilterFacePoints(wallMetering1.GetFaceSortedPoints()) : wallMetering1.GetFaceSortedPoints();
                wallMetering1.Join0_parametersEdges = wallMetering1.GetJoinEdgesParameters(0);
                wallMetering1.Join1_parametersEdges = wallMetering1.GetJoinEdgesParameters(1);
                wallMetering1.PathCurves = wallMetering1.GetPathCurves();
                if (this._joinRailing)
                {
                    List<(XYZ, XYZ, Curve, bool)> tupleList = new List<(XYZ, XYZ, Curve, bool)>();
                    // Each ellipse is replaced by arcs from CurveFunctions.EllipseToArcs. Every
                    // arc's endpoints go through Flat with the Z of the original entry's start and
                    // end, so all pieces keep the same start and end heights and the original bool
                    // flag.
                    foreach ((XYZ, XYZ, Curve, bool) tuple in wallMetering1.height_pathCurves)
                    {
                        if (tuple.Item3 is Ellipse curve1)
                        {
                            List<Curve> curveList = CurveFunctions.EllipseToArcs(curve1);
                            foreach (Curve curve2 in curveList)
                                tupleList.Add((curve2.GetEndPoint(0).Flat(tuple.Item1.Z), curve2.GetEndPoint(1).Flat(tuple.Item2.Z), curve2, tuple.Item4));
                        }
                        else
                            tupleList.Add(tuple);
                    }
                    wallMetering1.height_pathCurves = tupleList;
                }
                else
                {
                    // Without joining, ellipses are split in PathCurves, while the per-curve loops
                    // below are built from height_pathCurves.
                    List<Curve> collection = new List<Curve>();
                    foreach (Curve curve in wallMetering1.PathCurves)
                    {
                        if (curve is Ellipse curve2)
                        {
                            List<Curve> list = CurveFunctions.EllipseToArcs(curve2);
                            collection.AddRange((IEnumerable<Curve>)list);
                        }
                        else
                            collection.Add(curve);
                    }
                    wallMetering1.PathCurves = collection;
                }
            }
            if (this._joinRailing)
            {
                // Joining is left to CreateLoops, which works on the height_pathCurves prepared
                // above.
                this.CreateLoops();
            }
            else
            {
                foreach (WallMetering wallMetering2 in this.WallMeteringList)
                {
                    foreach ((XYZ, XYZ, Curve, bool) tuple in wallMetering2.height_pathCurves)
                    {
                        // Each height path curve becomes a separate single-curve PathLoop, tagged
                        // with its wall id and its start and end points.
                        PathLoop pathLoop = new PathLoop((wallMetering2.id, tuple.Item3, tuple.Item1, tuple.Item2));
                        try
                        {
                            this.pathLoops.Add(pathLoop);
                        }
                        catch
                        {
                            log("could not add length curve: ", tuple.Item3.ApproximateLength);
                        }
                    }
                }
            }
            // Loops are reoriented before railings are built, and the overlap check runs last,
            // replacing whatever warning_overlay_railings held.
            this.pathLoops = this.pathLoops.ReorientationPathLoops();
            this.MakeRailings();
            this.warning_overlay_railings = this.CheckWarningOverlays();
        }

        /// <summary>
        /// Both log overloads have empty bodies, so the log calls in this class have no effect.
        /// </summary>
        private void log(object v1)
        {

        }
        private void log(object v1, object v2)
        {
        }
        /// <summary>
        /// Picks the curve with the largest ApproximateLength. A tie keeps the earlier index, and
        /// an empty loop keeps index 0. It then returns the wall whose metering id equals the host
        /// id at that index. First throws if no metering has that id.
        /// </summary>
        private Wall FindWallWithMaxHeightOnTop(
          (CurveLoop, List<long>) railing)
        {
            double val1 = 0.0;
            int index1 = 0;
            List<Curve> curves = railing.Item1.ToList<Curve>();
            this.log((object)curves.Count, (object)railing.Item2.Count);
            for (int index2 = 0; index2 < curves.Count; ++index2)
            {
                if (curves[index2].ApproximateLength > val1)
                {
                    val1 = curves[index2].ApproximateLength;
                    index1 = index2;
                }
            }
            return this.WallMeteringList.Where<WallMetering>((Func<WallMetering, bool>)(w => w.id == railing.Item2[index1])).First<WallMetering>().wall;
        }

        /// <summary>
        /// A closed loop is returned unchanged. For an open loop, _offsetEnd of length is trimmed
        /// from each free end, dropping whole curves shorter than the remaining trim. The result
        /// pairs the trimmed curves with the host ids at the kept indices, or is empty when nothing
        /// survives.
        /// </summary>
        private (CurveLoop, List<long>) FilterPathLoopsExtents(PathLoop loop)
        {
            CurveLoop path = loop.path;
            
            if (!path.IsOpen())
                return (path, loop.hosts);

            List<Curve> list = path.ToList<Curve>();
            List<long> hosts = loop.hosts;
            int startIndex = 0;
            int i = list.Count - 1;
            Curve first = list.First<Curve>();
            Curve last = list.Last<Curve>();
            double offsetEnd = this._offsetEnd;
            // The start is trimmed only when fewer than two path loops report end0's last point as
            // an end.
            bool flag = this.IsCurveParallelToWall(loop.end0.Last<XYZ>());

            // Adjust start curve
            if (flag)
            {
                while (startIndex <= i)
                {
                    log("curve removed at end", startIndex);
                    Curve clone = list[startIndex].Clone();
                    double endParameter1 = clone.GetEndParameter(0);
                    double endParameter2 = clone.GetEndParameter(1);
                    double offsetDiff = endParameter2 - endParameter1;
                    // An arc's parameter is an angle, so the trim length is divided by the radius
                    // to compare it with the span. Example with offsetEnd 1.0: a line of span 0.6
                    // is dropped and leaves 0.4. The next arc of radius 2 and span 1.0 then needs
                    // 0.2, so its start moves by 0.2.
                    double lengthRemove = (clone is Arc) ? offsetEnd / (clone as Arc).Radius : offsetEnd;
                    if (offsetDiff > lengthRemove)
                    {
                        if (clone is Arc)
                        {
                            // This equals endParameter1 + offsetEnd / Radius. The
                            // normalized-then-raw round trip maps the value back onto the arc's
                            // own parameter range.
                            endParameter1 = (endParameter1 * (clone as Arc).Radius + offsetEnd) / (clone as Arc).Radius;
                            endParameter1 = clone.ComputeRawParameter(clone.ComputeNormalizedParameter(endParameter1));
                        }
                        else
                        {
                            endParameter1 += offsetEnd;
                        }
                        clone.MakeBound(endParameter1, endParameter2);
                        first = clone;
                        log("curve bound at beg", clone.GetEndParameter(0));
                        break;
                    }
                    // The parameter span is converted to a length for an arc before it is
                    // subtracted, so the carried-over trim stays a length.
                    offsetEnd -= (clone is Arc) ? offsetDiff * (clone as Arc).Radius : offsetDiff;
                    log("reduced offset:", offsetEnd );
                    ++startIndex;
                }
                // The end trim starts again from the full offset, independent of what the start
                // trim consumed.
                offsetEnd = this._offsetEnd;
            }

            // Adjust end curve
            if (IsCurveParallelToWall(loop.end1.Last<XYZ>()))
            {
                // Walks back from the last curve but never past startIndex. If it reaches the
                // curve already trimmed at the start, it clones the untrimmed original from list,
                // and the two trims are merged below.
                while (i >= startIndex)
                {
                    log("curve removed at end", i);
                    Curve clone = list[i].Clone();
                    double endParameter1 = clone.GetEndParameter(0);
                    double endParameter2 = clone.GetEndParameter(1);
                    double offsetDiff = endParameter2 - endParameter1;
                    double lengthRemove = (clone is Arc) ? offsetEnd / (clone as Arc).Radius : offsetEnd;
                    if (offsetDiff > lengthRemove)
                    {
                        if (clone is Arc)
                        {
                            endParameter2 = (endParameter2 * (clone as Arc).Radius - offsetEnd) / (clone as Arc).Radius;
                            endParameter2 = clone.ComputeRawParameter(clone.ComputeNormalizedParameter(endParameter2));
                        }
                        else
                        {
                            endParameter2 -= offsetEnd;
                        }
                        clone.MakeBound(endParameter1, endParameter2);
                        last = clone;
                        log("curve bound at end", clone.GetEndParameter(1));
                        break;
                    }
                    offsetEnd -= (clone is Arc) ? offsetDiff * (clone as Arc).Radius : offsetDiff;
                    log("reduced offset: ", offsetEnd);
                    --i;
                }
            }

            log("curve bound indices" + startIndex.ToString(), first.GetEndParameter(0).ToString() + " and " + first.GetEndParameter(1).ToString());
            CurveLoop path1 = new CurveLoop();
            log("on curve bound at indices: " + i.ToString(), last.GetEndParameter(0).ToString() + " and " + last.GetEndParameter(1).ToString());
            List<long> hosts1 = new List<long>();

            // Both trims together consumed every curve, so an empty path and host list are
            // returned.
            if (startIndex > i)
                return (path1, hosts1);

            // When both trims land on one curve, first's start parameter and last's end parameter
            // are combined. If the start lies at or past the end, nothing is left and the result
            // is empty.
            if (startIndex == i)
            {
                if (first.GetEndParameter(0) < last.GetEndParameter(1))
                {
                    first.MakeBound(first.GetEndParameter(0), last.GetEndParameter(1));
                    path1.Append(first);
                    hosts1.Add(hosts[startIndex]);
                    log("single curve bound at " + startIndex.ToString(), first.GetEndParameter(0).ToString() + " and " + first.GetEndParameter(1).ToString());
                }
                return (path1, hosts1);
            }

            // Assembly order: trimmed first curve, untouched middle curves, then trimmed last
            // curve. Host ids are added at the same indices so both lists stay aligned.
            for (path1.Append(first), hosts1.Add(hosts[startIndex++]); startIndex < i; ++startIndex)
            {
                path1.Append(list[startIndex]);
                hosts1.Add(hosts[startIndex]);
            }
            path1.Append(last);
            hosts1.Add(hosts[i]);
            return (path1, hosts1);
        }

        /// <summary>
        /// Counts the loops whose End method accepts the point. The result is true when fewer than
        /// two do, that is, when the point is not shared by two or more loops.
        /// </summary>
        private bool IsCurveParallelToWall(XYZ end)
        {
            int num = this.pathLoops.Where<PathLoop>((Func<PathLoop, bool>)(p => p.End(end))).Count<PathLoop>();
            return num < 2;
        }

        /// <summary>
        /// The result spans from curve1's start to curve2's end. For an arc, curve2's start is
        /// passed as the point the new arc must pass through, so the two arcs are replaced by one
        /// through their joint. Otherwise a straight bound line is made.
        /// </summary>
        internal static Curve CreateConnectingCurve(Curve curve1, Curve curve2)
        {
            Curve curve = curve1 is Arc ? (Curve)Arc.Create(curve1.GetEndPoint(0), curve2.GetEndPoint(1), curve2.GetEndPoint(0)) : (Curve)Autodesk.Revit.DB.Line.CreateBound(curve1.GetEndPoint(0), curve2.GetEndPoint(1));
            return curve;
        }

        /// <summary>
        /// In Revit's curve intersection, Overlap means the curves meet at isolated points. The
        /// result is true only for exactly one such point.
        /// </summary>
        private bool CurvesIntersect(Curve curve1, Curve curve2)
        {
            IntersectionResultArray resultArray;
            SetComparisonResult comparisonResult = curve1.Intersect(curve2, out resultArray);
            bool flag1 = comparisonResult == SetComparisonResult.Overlap;
            this.log("intersect check", "NOT FOUND INTERSECT");
            if (!flag1)
            {
                return false;
            }

            return resultArray.Size == 1;
        }

        /// <summary>
        /// True for results other than Disjoint and Overlap, such as Equal, Subset or Superset,
        /// meaning the curves share a stretch rather than crossing at points.
        /// </summary>
        private bool CurvesCoincide(Curve cI, Curve cJ)
        {
            SetComparisonResult comparisonResult = cI.Intersect(cJ);
            this.log(cI.Intersect(cJ));
            if (comparisonResult == SetComparisonResult.Disjoint)
            {
                return false;
            }
            return comparisonResult != SetComparisonResult.Overlap;
        }
    }
}
