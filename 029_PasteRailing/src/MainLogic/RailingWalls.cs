/*
 * Builds Revit railings along a set of walls. The constructor reads the options and wraps each
 * wall in a WallMetering; walls that throw are recorded as failed and as having no railing. It
 * then derives each wall's path curves, splits elliptical edges into arcs, and forms path loops,
 * either joined across walls through UseMakeLoops or one loop per curve. The loops are reoriented
 * before MakeRailing runs, and overlapping railings are collected last. The helpers trim the free
 * ends of open loops by the end offset, pick the wall a loop belongs to, and test how two curves
 * meet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteRailing.Common;
using PasteRailing.Common.FailureProcesors;
using PasteRailing.Geometry;
using PasteRailing.InterfaceWindow.VM;
using System.Collections.Generic;
using System.Linq;
using System;

namespace PasteRailing.MainLogic
{
    internal partial class RailingWalls
    {
        /// <summary>
        /// Holds only walls whose WallMetering was built without throwing; each entry's id is the
        /// value that loop host lists refer to.
        /// </summary>
        public List<WallMetering> WallMeteringList = new List<WallMetering>();
        /// <summary>
        /// Each loop pairs a chain of curves with a host wall id per curve; the list is replaced by
        /// its reoriented form before MakeRailing and is searched by end_offset_yes.
        /// </summary>
        private List<PathLoop> pathLoops = new List<PathLoop>();
        public List<(Railing, List<long>, List<long>)> railingsInfo
                = new List<(Railing, List<long>, List<long>)>();

        /// <summary>
        /// Result lists filled during construction for callers to read after the constructor
        /// returns.
        /// </summary>
        public List<ElementId> failed_build_railing_wall_ids = new List<ElementId>();
        public List<ElementId> zero_railing_wall_ids = new List<ElementId>();
        public List<ElementId> warning_overlay_railings = new List<ElementId>();

        private Document _doc; 
        private RailingType _railingType;
        private double _offsetPath = 0;
        private double _offsetEnd = 0;
        private bool _joinRailing = false;
    
    

        public RailingWalls(List<Wall> walls, WallRailingOptions wallRailingOptions)
        {
            this._doc = wallRailingOptions.Document;
            // The as cast leaves the field null when the element is not a RailingType.
            this._railingType = wallRailingOptions.Document
                .GetElement(wallRailingOptions.RailingTypeUniqueId) as RailingType;

            this._offsetPath = wallRailingOptions.OffsetPath;
            this._offsetEnd = wallRailingOptions.OffsetEnd;

            this._joinRailing = wallRailingOptions.JoinRailing;

            foreach (var wall in walls)
            {
                try
                {
                    var wallMetering = new WallMetering(wall, this);
                    this.WallMeteringList.Add(wallMetering);
                }
                catch (Exception ex)
                {
                    // A wall that fails here goes into both lists and takes no part in any later
                    // step.
                    this.failed_build_railing_wall_ids.Add(wall.Id);
                    zero_railing_wall_ids.Add(wall.Id);
                }
            }

            foreach (var wm in this.WallMeteringList)
            {

                // GetPathCurves runs on the sorted face points before FacePoints is replaced by
                // the filtered set.
                wm.FacePoints = wm.GetFaceSortedPoints();
                wm.PathCurves = wm.GetPathCurves();
                wm.FacePoints = GeometryFunctions.ExtraFilterFacePoints(wm.FacePoints);
                wm.Join0_parametersEdges = wm.GetJoinEdgesParameters(0);
                wm.Join1_parametersEdges = wm.GetJoinEdgesParameters(1);
                // Both modes build their loops from height_pathCurves (per-wall loops below, joined
                // loops through their fragments), so elliptical edges are split there.
                var height_pathCurves = new List<(XYZ, XYZ, Curve, bool)>();
                foreach (var line in wm.height_pathCurves)
                {
                    if (line.Item3 is Ellipse)
                    {
                        // Each arc's ends are passed through Flat with the heights of the original
                        // edge's ends, and the edge's bool flag is copied to every arc.
                        var temp = (line.Item3 as Ellipse).EllipseToArcs();
                        foreach (var x in temp) height_pathCurves.Add((
                                        x.GetEndPoint(0).Flat(line.Item1.Z),
                                        x.GetEndPoint(1).Flat(line.Item2.Z),
                                        x,
                                        line.Item4));
                    }
                    else { height_pathCurves.Add(line); }
                }
                wm.height_pathCurves = height_pathCurves;
            }

            if (_joinRailing)
            {
                UseMakeLoops();
            }
            else
            {
                foreach (var wm in WallMeteringList)
                {
                    foreach (var line in wm.height_pathCurves)
                    {
                        // Without joining, every curve becomes its own loop tagged with its wall's
                        // id.
                        var pl = new PathLoop((wm.id, line.Item3, line.Item1, line.Item2));
                        try
                        {
                            pathLoops.Add(pl);
                        }
                        catch
                        {
                            log("pl3: line.Item3.ApproximateLength", line.Item3.ApproximateLength);
                        }
                    }
                }
            }

            // Reorientation runs on the loops from either mode, before the railings are made and
            // checked for overlap.
            pathLoops = PathLoopFunctions.ReorientationPathLoops(pathLoops);

            MakeRailing();
            warning_overlay_railings = GetWarningOverlayRailings();
        }
        private void log(object v1){ }
        private void log(object v1, object v2){ }


        /// <summary>
        /// Returns the wall that hosts the longest curve of the loop, which relies on the host list
        /// being index-aligned with the curves. Ties keep the earlier curve: lengths 2, 5, 5 give
        /// index 1.
        /// </summary>
        private Wall GetBasisWall((CurveLoop, List<long>) railing)
        {
            List<Curve> temp_arr = railing.Item1.ToList();
            double maxLength = 0;
            int maxI = 0;
            for (int i = 0; i < temp_arr.Count; i++)
            {
                if (temp_arr[i].ApproximateLength > maxLength)
                {
                    maxI = i;
                    maxLength = temp_arr[i].ApproximateLength;
                }
            }

            log(temp_arr.Count, railing.Item2.Count);
            return WallMeteringList.Where(w => w.id == railing.Item2[maxI]).First().wall;
        }
        /// <summary>
        /// Shortens an open loop by _offsetEnd at each end that end_offset_yes allows, dropping
        /// whole curves that lie inside the trim and cutting the first remaining one. The host ids
        /// are trimmed in step. If nothing is left, it returns an empty loop and list.
        /// </summary>
        private (CurveLoop, List<long>) RemoveTrimCurveLoop(PathLoop loop)
        {
            var path = loop.path; 
            var hosts = loop.hosts;
            
            // Closed loops have no free ends, so they come back unchanged.
            if (path.IsOpen() == false) return (path, hosts);

            var cureves_list = path.ToList();

            int offsetTop = 0;
            int offsetBottom = cureves_list.Count - 1;
            double offset = _offsetEnd;
            var first_curve = cureves_list.First();
            var last_curve = cureves_list.Last();


            if (end_offset_yes(loop.end0.Last()))
            {
                for (; offsetTop <= offsetBottom; offsetTop++)
                {
                    log("RemoveTrimCurveLoop1_delete", offsetTop);
                    var first = cureves_list[offsetTop].Clone();

                    double start = first.GetEndParameter(0);
                    double end = first.GetEndParameter(1);
                    // The offset is compared in parameter units: an arc's parameter is an angle,
                    // so a length of 1 on radius 2 is 0.5; a line's parameter is a length.
                    var diap = 
                        ((first is Arc) ? offset / (first as Arc).Radius : offset);
                    // Lengths 1 and 3 with offset 2: the first curve is consumed and the offset
                    // drops to 1, then the second starts 1 further along.
                    if (end - start > diap)
                    {
                        if (first is Arc)
                        {
                            // Same as start + offset / radius, i.e. the trim length turned into an
                            // angle.
                            start = (start * (first as Arc).Radius + offset) / (first as Arc).Radius;
                            start = first.ComputeRawParameter(first.ComputeNormalizedParameter(start));
                        }
                        else
                        {
                            start = start + offset;
                        }
                        first.MakeBound(start, end);
                        first_curve = first;
                        log("_offsetEnd", first.GetEndParameter(0));
                        break;
                    }
                    else
                    {
                        // The whole curve falls inside the trim. Subtract its length and
                        // move on with the remainder.
                        offset = offset - ((first is Arc) ? (end - start) * (first as Arc).Radius : (end - start));
                        log("_offsetEnd", offset);
                    }
                }
                // The start trim used up part of offset, so the end trim starts again from the
                // full value.
                offset = this._offsetEnd;
                
            }
            if (end_offset_yes(loop.end1.Last()))
            {
                // Stops at offsetTop so curves dropped at the start are not revisited. It may
                // reach the curve already cut at the start; it then clones the uncut original, and
                // the two cuts are merged below.
                for (; offsetBottom >= offsetTop; offsetBottom--)
                {
                    log ("RemoveTrimCurveLoop2", offsetBottom);
                    var last = cureves_list[offsetBottom].Clone();
                    var start = last.GetEndParameter(0);
                    var end = last.GetEndParameter(1);
                    var diap = 
                        ((last is Arc) ? offset / (last as Arc).Radius : offset);
                    if (end - start > diap)
                    {
                        if (last is Arc)
                        {
                            // Same as end - offset / radius.
                            end = (end * (last as Arc).Radius - offset) / (last as Arc).Radius;
                            end = last.ComputeRawParameter(last.ComputeNormalizedParameter(end));
                        }
                        else
                        {
                            end = end - offset;
                        }
                        last.MakeBound(start, end);
                        last_curve = last;
                        log("RemoveTrimCurveLoop2", last.GetEndParameter(1));
                        break;
                    }
                    else
                    {
                        offset = offset - ((last is Arc) ? (end - start) * (last as Arc).Radius : (end - start));
                        log("_offsetEnd", offset);
                    }
                }
            }
            log("RemoveTrimCurveLoop1"+ offsetTop.ToString(), first_curve.GetEndParameter(0).ToString() +" : "+ first_curve.GetEndParameter(1).ToString());
            log("RemoveTrimCurveLoop2"+ offsetBottom.ToString(), last_curve.GetEndParameter(0).ToString() +" : "+ last_curve.GetEndParameter(1).ToString());


            CurveLoop path1 = new CurveLoop();
            List<long> hosts1 = new List<long>();
            // Every curve was consumed by the trims.
            if (offsetTop > offsetBottom)
            {
                return (path1, hosts1);
            }
            if (offsetTop == offsetBottom)
            {
                // Both cuts fell on one curve: the start comes from first_curve and the end from
                // last_curve. A line of length 3 with offset 2 at each end gives start 2 and end
                // 1, so nothing remains.
                if (first_curve.GetEndParameter(0) >= last_curve.GetEndParameter(1))
                {
                    return (path1, hosts1);
                }
                else
                {
                    log("RemoveTrimCurveLoop1_last" + offsetTop.ToString(),
                        first_curve.GetEndParameter(0).ToString() + " : " +
                        first_curve.GetEndParameter(1).ToString());
                    first_curve.MakeBound(first_curve.GetEndParameter(0), last_curve.GetEndParameter(1));
                    path1.Append(first_curve);
                    hosts1.Add(hosts[offsetTop]);
                }
            }
            else
            {
                // Each appended curve adds its host id so curves and hosts stay index-aligned.
                path1.Append(first_curve);
                hosts1.Add(hosts[offsetTop]);
                offsetTop++;

                for (; offsetTop < offsetBottom; offsetTop++)
                {
                    path1.Append(cureves_list[offsetTop]);
                    hosts1.Add(hosts[offsetTop]);
                }
                path1.Append(last_curve);
                hosts1.Add(hosts[offsetBottom]);
            }

            return (path1, hosts1);


        }
        /// <summary>
        /// Returns false when two or more loops in pathLoops accept this point through End,
        /// treating it as a shared joint that must not be trimmed.
        /// </summary>
        private bool end_offset_yes(XYZ end)
        {
            int count = pathLoops.Where(p => p.End(end)).Count();
            if (count >= 2)
            {
                return false;
            }
            return true;
        }




        /// <summary>
        /// Wraps a raw id value in an ElementId before recording it.
        /// </summary>
        private void zero_add(long h)
        {
            zero_railing_wall_ids.Add(new ElementId(h));
        }
        /// <summary>
        /// Builds one curve from the start of curve1 to the end of curve2. Only curve1's type is
        /// checked: for an arc, curve2's start is used as the point the new arc passes through;
        /// otherwise a straight line is made.
        /// </summary>
        internal static Curve JoinCurve(Curve curve1, Curve curve2)
        {
            Curve curve3;
            if (curve1 is Arc) 
            {
                curve3 = Arc.Create(
                        curve1.GetEndPoint(0),
                        curve2.GetEndPoint(1),
                        curve2.GetEndPoint(0));
            }
            else 
            {
                curve3 = Line.CreateBound(
                    curve1.GetEndPoint(0),
                    curve2.GetEndPoint(1));
            }
            return curve3;


        }
        /// <summary>
        /// True only when Revit reports Overlap, meaning the curves meet at points, with exactly
        /// one such point, as at a single shared corner.
        /// </summary>
        private bool HaveCornerCurve(Curve curve1, Curve curve2)
        {
            var result = curve1.Intersect(curve2, out IntersectionResultArray ira);

            bool have = SetComparisonResult.Overlap == result;

            if (have == false)
            {
                return false;
            }
            log("HaveCornerCurve", "curve1.Intersect(curve2)");
            if (ira.Size == 1)
            {
                return true;
            }
            return false;
        }
        
        private void failed_build_railing_wall_ids_add(long id)
        {
            failed_build_railing_wall_ids.Add(new ElementId(id));
        }
        private void add_failed_build_railing_wall_id(long id2)
        {
            failed_build_railing_wall_ids.Add(new ElementId(id2));
        }

        /// <summary>
        /// True only for results other than Disjoint and Overlap, i.e. when the curves coincide
        /// along a stretch (Subset, Superset or Equal) rather than being apart or meeting at
        /// points.
        /// </summary>
        private bool HaveCurve(Curve cI, Curve cJ)
        {
            var hc = cI.Intersect(cJ);
            log(cI.Intersect(cJ));
            if (SetComparisonResult.Disjoint == hc)
            {
                return false;
            }

            if (SetComparisonResult.Overlap == hc)
            {
                return false;
            }
            return true;
        }
    }
}
