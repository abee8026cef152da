/*
 * Builds Revit railings along a set of walls and sorts the walls and railings that could not be
 * placed into result lists. The constructor does all the work in a fixed order. It wraps each wall
 * in a WallJoinTrimmer and prepares its trim records, replacing ellipses with sampled pieces. It
 * then makes path loops, either by chaining fragments across walls in joined mode or as one loop
 * per record, and merges them with LoopJoiner. Finally it creates a railing per loop and flags
 * railings whose end curves touch. TrimLoopEnds and IsFreeEnd read the final `loops` list, so
 * railings can only be created after joining finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteRailing.MainLogic;

internal sealed partial class RailingBuilder
{
    private Document              document;
    /// <summary>
    /// Resolved from a unique id with an `as` cast, so it can be null; Railing.Create then throws
    /// inside CreateRailings' try, and the loop's hosts are recorded as failed.
    /// </summary>
    private RailingType           railingType;
    /// <summary>
    /// Holds one trimmer per wall whose construction did not throw; host lookups search it by
    /// WallId and take the first match.
    /// </summary>
    public List<WallJoinTrimmer>  segments = new List<WallJoinTrimmer>();
    /// <summary>
    /// Replaced by the result of LoopJoiner.JoinLoops before any railing is built; IsFreeEnd counts
    /// matches against this final list.
    /// </summary>
    private List<PathLoop>        loops    = new List<PathLoop>();
    /// <summary>
    /// Each entry holds the railing, the host ids left after end trimming, and the host ids of the
    /// whole untrimmed loop.
    /// </summary>
    public List<(Railing, List<long>, List<long>)> createdRailings = new List<(Railing, List<long>, List<long>)>();
    /// <summary>
    /// Collects walls whose trimmer threw, hosts of loops that stayed invalid after merging, and
    /// hosts of loops whose railing creation threw; the same id can appear more than once.
    /// </summary>
    public List<ElementId>        failedWallIds         = new List<ElementId>();
    /// <summary>
    /// Receives walls whose trimmer threw and every host of a loop whose end trimming left no
    /// curves.
    /// </summary>
    public List<ElementId>        unhostedIds           = new List<ElementId>();
    public List<ElementId>        overlappingRailingIds = new List<ElementId>();
    /// <summary>
    /// Written to each railing's STAIRS_RAILING_PLACEMENT_OFFSET parameter.
    /// </summary>
    private double                offsetPath;
    /// <summary>
    /// The length cut from each free end of an open loop; zero skips TrimLoopEnds entirely.
    /// </summary>
    private double                offsetEnd;
    /// <summary>
    /// Chooses fragment chaining in BuildJoinedLoops, and also allows invalid paths to be repaired
    /// by MergeOverlappingCurves.
    /// </summary>
    private bool                  joinRailing;

    public RailingBuilder(List<Wall> a, WallRailingOptions x)
    {
        this.document    = x.Document;
        this.railingType = x.Document.GetElement(x.RailingTypeUniqueId) as RailingType;
        this.offsetEnd   = x.OffsetEnd;
        this.offsetPath  = x.OffsetPath;
        this.joinRailing = x.JoinRailing;
        // A wall whose trimmer throws goes into both failedWallIds and unhostedIds and is left out
        // of segments, so it adds no curves.
        foreach (var item in a)
        {
            try
            {
                var segment = new WallJoinTrimmer(item, this);
                this.segments.Add(segment);
            }
            catch (Exception e)
            {
                this.failedWallIds.Add(item.Id);
                this.unhostedIds.Add(item.Id);
            }
        }

        foreach (var wall in segments)
        {
            // Join parameters are collected for end 0 and end 1 before the face loops and trimmed
            // curves are built.
            wall.StartParameters = wall.CollectJoinParameters(0);
            wall.EndParameters   = wall.CollectJoinParameters(1);
            wall.FaceLoops       = wall.BuildFaceLoops();
            wall.FaceLoops       = WallFaceExtractor.MergeCollinearSegments(wall.FaceLoops);
            wall.PendingCurves   = wall.BuildTrimmedCurves();
            // Ellipses are replaced by sampled curves in TrimRecords, which both modes build their
            // loops from. Each piece takes the Z of its source record's endpoints so the heights
            // stay consistent for chaining.
            {
                var list = new List<ValueTuple<XYZ, XYZ, Curve, bool>>();
                foreach (var valueTuple in wall.TrimRecords)
                {
                    var ellipse = valueTuple.Item3 as Ellipse;
                    var flag2 = ellipse != null;
                    if (flag2)
                    {
                        var list2 = CurveSampler.SampleCurveToLoop(ellipse);
                        foreach (var curve in list2)
                        {
                            list.Add(new ValueTuple<XYZ, XYZ, Curve, bool>(
                                GeometryExtensions.WithZ(curve.GetEndPoint(0), valueTuple.Item1.Z),
                                GeometryExtensions.WithZ(curve.GetEndPoint(1), valueTuple.Item2.Z), curve, valueTuple.Item4));
                        }
                    }
                    else
                    {
                        list.Add(valueTuple);
                    }
                }

                wall.TrimRecords = list;
            }
        }

        {
            // Both branches fill `loops`, which is then passed through the same JoinLoops, railing
            // creation and overlap check.
            var flag = this.joinRailing;
            if (flag)
            {
                this.BuildJoinedLoops();
            }
            else
            {
                foreach (var wall2 in segments)
                {
                    foreach (var valueTuple2 in wall2.TrimRecords)
                    {
                        // Non-joined mode gives every trim record its own loop, tagged with the
                        // wall id and the record's two endpoints.
                        var item2 = new PathLoop(new ValueTuple<long, Curve, XYZ, XYZ>(wall2.WallId, valueTuple2.Item3,
                            valueTuple2.Item1, valueTuple2.Item2));
                        try
                        {
                            this.loops.Add(item2);
                        }
                        catch
                        {
                            this.Log(StringTable.ik(1298266753), valueTuple2.Item3.ApproximateLength);
                        }
                    }
                }
            }

            this.loops = LoopJoiner.JoinLoops(loops);
            CreateRailings();
            this.overlappingRailingIds = this.FindOverlappingRailings();
        }
    }

    private void Log(object a)
    {
    }

    private void Log(object a, object x)
    {
    }

    /// <summary>
    /// Splits every trim record into good-face fragments and the rest, then grows loops in two
    /// phases. Both phases share one iteration budget of three times the fragment count; for
    /// example, 4 good and 2 other fragments allow 18 passes. The extenders get the working list by
    /// reference, and each call tries to attach more fragments to the loop's end.
    /// </summary>
    private void BuildJoinedLoops()
    {
        var list  = new List<Fragment>();
        var list2 = new List<Fragment>();
        foreach (var wall in segments)
        {
            foreach (var valueTuple in wall.TrimRecords)
            {
                var item = new Fragment(wall.WallId, valueTuple);
                var flag = item.IsGoodFace ? true : false;
                if (flag) { list.Add(item); }
                else { list2.Add(item); }
            }
        }

        var num = (list.Count + list2.Count) * 3;
        // Sorting by path length makes each phase start from the shortest remaining fragment.
        list.Sort((a, x) => a.path.Length.CompareTo(x.path.Length));
        // The post-decrement means that if this phase uses up the budget, num leaves as -1. The
        // second phase's test then stays true, and only its empty-list break ends it.
        while (num-- != 0)
        {
            var flag = list.Count == 0;
            if (flag) { break; }

            var fragment = list.First();
            list.Remove(fragment);
            var pathLoop = new PathLoop(fragment);
            // Both ends are extended as far as possible. End 0 is exhausted first, and end 1 is
            // extended only after that.
            while (pathLoop.path.IsOpen() && LoopJoiner.ExtendLoopEnd0(ref pathLoop, ref list)) { }

            while (pathLoop.path.IsOpen() && LoopJoiner.ExtendLoopEnd1(ref pathLoop, ref list)) { }

            // A loop that gained nothing is not kept here. Its fragment moves to the second list,
            // where it competes with the non-good fragments.
            var flag3 = pathLoop.path.Count() == 1;
            if (flag3)
            {
                var item2 = fragment;
                list2.Add(item2);
            }
            else
            {
                loops.Add(pathLoop);
            }
        }

        list2.Sort((a, x) => a.path.Length.CompareTo(x.path.Length));
        while (num-- != 0)
        {
            var flag4 = list2.Count == 0;
            if (flag4) { break; }

            // This prefers good-face fragments sent back from phase one. Where keeps the sort
            // order, so the shortest of them is taken first; otherwise the shortest remaining
            // fragment is used.
            var enumerable = list2.Where(a => a.IsGoodFace);
            var item3 = enumerable.ToList().Count == 0 ? list2.First() : enumerable.First();
            list2.Remove(item3);
            var pathLoop2 = new PathLoop(item3);
            while (pathLoop2.path.IsOpen() && LoopJoiner.ExtendLoopEnd0(ref pathLoop2, ref list2)) { }

            while (pathLoop2.path.IsOpen() && LoopJoiner.ExtendLoopEnd1(ref pathLoop2, ref list2)) { }

            var item4 = pathLoop2;
            // Unlike phase one, every loop is kept here, including single-curve ones.
            loops.Add(item4);
        }
    }

    /// <summary>
    /// Picks the wall hosting the longest curve; the host list must run parallel to the curve list.
    /// The comparison is strict, so ties go to the earliest curve: lengths 2, 5, 5 pick index 1. If
    /// no segment has that id, First throws, and CreateRailings catches it and falls back to the
    /// first host.
    /// </summary>
    private Wall FindHostWall((CurveLoop, List<long>) a)
    {
        var ll    = a.Item1.ToList();
        this.Log(ll.Count, a.Item2.Count);
        double num  = 0.0;
        var    num2 = 0;
        for (var i = 0; i < ll.Count; i++)
        {
            var flag = ll[i].ApproximateLength > num;
            if (flag)
            {
                num = ll[i].ApproximateLength;
                num2 = i;
            }
        }

        var wall = segments.Where(s => s.WallId == a.Item2[num2]).First().Wall;
        return wall;
    }

    /// <summary>
    /// Closed loops are returned unchanged. An open loop has offsetEnd removed from each end that
    /// IsFreeEnd reports as free, consuming whole curves where needed. It returns the remaining
    /// curves with their hosts, or an empty loop if nothing is left.
    /// </summary>
    private System.ValueTuple<CurveLoop, List<long>> TrimLoopEnds(PathLoop a)
    {
        var path  = a.path;
        var hosts = a.hosts;
        var flag  = path.IsOpen();
        System.ValueTuple<CurveLoop, List<long>> result;
        if (!flag)
        {
            result = new System.ValueTuple<CurveLoop, List<long>>(path, hosts);
        }
        else
        {
            var list = path.ToList();
            var num  = 0;
            var num2 = list.Count - 1;
            // num3 is the offset still to remove. Lines compare it with their parameter span
            // directly, arcs after dividing it by the radius to turn it into an angle.
            var num3 = this.offsetEnd;
            var curve = list.First();
            var curve2 = list.Last();
            var flag2 = IsFreeEnd(a.end0.Last());
            if (flag2)
            {
                while (num <= num2)
                {
                    this.Log(StringTable.ik(1298266853), num);
                    var curve3 = list[num].Clone();
                    var endParameter = curve3.GetEndParameter(0);
                    var endParameter2 = curve3.GetEndParameter(1);
                    var num4 = endParameter2 - endParameter;
                    var num5 = curve3 is Arc ? num3 / ((curve3 as Arc).Radius) : num3;
                    // If the curve is longer than the remaining offset, its start is moved in and
                    // the walk stops. Otherwise the curve's full length is subtracted and the
                    // curve is dropped. For example, offset 3 on lines of length 2 and 5 drops the
                    // first and cuts 1 from the second.
                    var flag3 = num4 > num5;
                    if (flag3)
                    {
                        var flag4 = curve3 is Arc;
                        if (flag4)
                        {
                            // For an arc this equals the start angle plus offset / radius, which
                            // moves the start by an arc length equal to the remaining offset.
                            endParameter = (endParameter * (curve3 as Arc).Radius + num3) /
                                           (curve3 as Arc).Radius;
                            endParameter = curve3.ComputeRawParameter(curve3.ComputeNormalizedParameter(endParameter));
                        }
                        else
                        {
                            endParameter += num3;
                        }

                        curve3.MakeBound(endParameter, endParameter2);
                        curve = curve3;
                        this.Log(StringTable.ik(1298266861), curve3.GetEndParameter(0));
                        break;
                    }

                    num3 -= curve3 is Arc ? num4 * (curve3 as Arc).Radius : num4;
                    this.Log(StringTable.ik(1298266878), num3);
                    num++;
                }

                // The remaining offset is reset so the end side starts from the full offsetEnd
                // again.
                num3 = this.offsetEnd;
            }

            var flag5 = IsFreeEnd(a.end1.Last());
            if (flag5)
            {
                // The end-side walk stops at num, so it never reaches a curve the start side
                // already dropped.
                while (num2 >= num)
                {
                    this.Log(StringTable.ik(1298266827), num2);
                    var curve4 = list[num2].Clone();
                    var endParameter3 = curve4.GetEndParameter(0);
                    var endParameter4 = curve4.GetEndParameter(1);
                    var num6 = endParameter4 - endParameter3;
                    var num7 = curve4 is Arc ? num3 / ((curve4 as Arc).Radius) : num3;
                    var flag6 = num6 > num7;
                    if (flag6)
                    {
                        var flag7 = curve4 is Arc;
                        if (flag7)
                        {
                            endParameter4 = (endParameter4 * (curve4 as Arc).Radius - num3) /
                                            (curve4 as Arc).Radius;
                            endParameter4 = curve4.ComputeRawParameter(curve4.ComputeNormalizedParameter(endParameter4));
                        }
                        else
                        {
                            endParameter4 -= num3;
                        }

                        curve4.MakeBound(endParameter3, endParameter4);
                        curve2 = curve4;
                        this.Log(StringTable.ik(1298266835), curve4.GetEndParameter(1));
                        break;
                    }

                    num3 -= curve4 is Arc ? num6 * (curve4 as Arc).Radius : num6;
                    this.Log(StringTable.ik(1298266878), num3);
                    num2--;
                }
            }

            this.Log(StringTable.ik(1298266844) + num, curve.GetEndParameter(0).ToString() + StringTable.ik(1298267435) + curve.GetEndParameter(1));
            this.Log(StringTable.ik(1298267446) + num2, curve2.GetEndParameter(0).ToString() + StringTable.ik(1298267435) + curve2.GetEndParameter(1));
            var curveLoop = new CurveLoop();
            var list2     = new List<long>();
            // num passing num2 means the offset used up every curve. The empty loop makes
            // CreateRailings add the hosts to unhostedIds.
            var flag8     = num > num2;
            if (flag8)
            {
                result = new System.ValueTuple<CurveLoop, List<long>>(curveLoop, list2);
            }
            else
            {
                var flag9 = num == num2;
                if (flag9)
                {
                    // Start and end land on one curve. The result runs from the start-trimmed
                    // start to the end-trimmed end, and it is empty if the two cuts crossed.
                    var flag10 = curve.GetEndParameter(0) < curve2.GetEndParameter(1);
                    if (flag10)
                    {
                        curve.MakeBound(curve.GetEndParameter(0), curve2.GetEndParameter(1));
                        curveLoop.Append(curve);
                        this.Log(StringTable.ik(1298267453) + num, curve.GetEndParameter(0) + StringTable.ik(1298267435) + curve.GetEndParameter(1));
                        list2.Add(hosts[num]);
                        result = new System.ValueTuple<CurveLoop, List<long>>(curveLoop, list2);
                    }
                    else
                    {
                        result = new System.ValueTuple<CurveLoop, List<long>>(curveLoop, list2);
                    }
                }
                else
                {
                    // The trimmed first curve, the untouched middle curves and the trimmed last
                    // curve are appended in order, with hosts added in parallel.
                    curveLoop.Append(curve);
                    list2.Add(hosts[num]);
                    num++;
                    while (num < num2)
                    {
                        curveLoop.Append(list[num]);
                        list2.Add(hosts[num]);
                        num++;
                    }

                    curveLoop.Append(curve2);
                    list2.Add(hosts[num2]);
                    result = new System.ValueTuple<CurveLoop, List<long>>(curveLoop, list2);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// An end is free when fewer than two loops in `loops` contain the point, as judged by
    /// LoopJoiner.ContainsPoint.
    /// </summary>
    private bool IsFreeEnd(XYZ a)
    {
        var num = loops.Where(a2 => LoopJoiner.ContainsPoint(a, ref a2)).Count();
        var flag = num < 2;
        bool result;
        if (flag)
        {
            result = true;
            return result;
        }

        result = false;
        return result;
    }

    /// <summary>
    /// Creates one railing per loop. Each loop is first end-trimmed, given a host wall, checked for
    /// a valid path, and has runs of arcs merged. A loop trimmed to nothing marks its hosts
    /// unhosted, and a failure while creating the railing marks them failed.
    /// </summary>
    private void CreateRailings()
    {
        foreach (var pathLoop in loops)
        {
            var   rawData  = new System.ValueTuple<CurveLoop, List<long>>(pathLoop.path, pathLoop.hosts);
            var flag = offsetEnd != 0;
            if (flag)
            {
                rawData = this.TrimLoopEnds(pathLoop);
            }

            var  flag2     = rawData.Item1.Count() == 0;
            if (flag2) { pathLoop.hosts.ForEach(this.AddUnhostedId); }
            else
            {
                Wall wall;
                try
                {
                    wall = this.FindHostWall(rawData);
                    this.Log(StringTable.ik(1298267401), wall.Id);
                }
                catch
                {
                    // Fallback host: the segment of the loop's first trimmed host.
                    wall = this.segments.Where(a => a.WallId == rawData.Item2[0]).First().Wall;
                    this.Log(StringTable.ik(1298267418));
                }

                // Without joinRailing an invalid path is not repaired, and creation is still
                // attempted; the try below catches any resulting failure.
                var flag3 = !Railing.IsValidPathForRailing(rawData.Item1);
                if (flag3)
                {
                    var flag4 = this.joinRailing;
                    if (flag4)
                    {
                        // Merges one overlapping neighbour pair per call until none remain, then
                        // checks the path again.
                        while (this.MergeOverlappingCurves(ref rawData))
                        {
                        }

                        var flag5 = !Railing.IsValidPathForRailing(rawData.Item1);
                        if (flag5)
                        {
                            this.Log(StringTable.ik(1298267498));
                            pathLoop.hosts.ForEach(AddFailedWallId);
                            continue;
                        }
                    }
                }

                var flag6 = rawData.Item1.Count() > 1;
                if (flag6)
                {
                    try
                    {
                        // Groups consecutive curves by runtime type name, so a path of arc, arc,
                        // line, arc gives three groups.
                        var list = new List<List<Curve>>();
                        foreach (var curve in rawData.Item1)
                        {
                            var flag7 = !Collections2.jl(list);
                            if (flag7) { list.Add(new List<Curve> {curve}); }
                            else
                            {
                                var name  = list.Last().Last().GetType().Name;
                                var name2 = curve.GetType().Name;
                                var flag8 = name.Equals(name2);
                                if (flag8) { list.Last().Add(curve); }
                                else
                                {
                                    list.Add(new List<Curve> {curve});
                                }
                            }
                        }

                        var list2 = new List<Curve>();
                        foreach (var list3 in list)
                        {
                            var flag9 = list3.All(a => a is Arc);
                            if (flag9)
                            {
                                var list4 = list3.Cast<Arc>().ToList();
                                // A run of bound, cyclic arcs becomes one arc from the first start
                                // to the last end, passing through the first arc's normalized
                                // midpoint. Any exception in this block leaves the loop as it was.
                                var flag10 =
                                    list4.All(a => a.IsBound) && list4.All(a => a.IsCyclic);
                                if (flag10)
                                {
                                    var arc = Arc.Create(list4.First().GetEndPoint(0), list4.Last().GetEndPoint(1),
                                        list4.First().Evaluate(0.5, true));
                                    list2.Add(arc);
                                }
                                else { list2.AddRange(list3); }
                            }
                            else { list2.AddRange(list3); }
                        }

                        rawData.Item1 = CurveLoop.Create(list2);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    // If the chosen wall cannot host the railing, the loop's hosts are tried in
                    // order and the first that can is used. If none can, the original wall is
                    // still set as host.
                    var railing = Railing.Create(document, rawData.Item1, railingType.Id, wall.LevelId);
                    var flag11 = !railing.RailingCanBeHostedByElement(wall.Id);
                    if (flag11)
                    {
                        foreach (var num6 in pathLoop.hosts)
                        {
                            var elementId = new ElementId((int) num6);
                            var flag12    = railing.RailingCanBeHostedByElement(elementId);
                            if (flag12)
                            {
                                wall = document.GetElement(elementId) as Wall;
                                this.Log(StringTable.ik(1298267519));
                                break;
                            }
                        }
                    }

                    railing.get_Parameter(BuiltInParameter.STAIRS_RAILING_PLACEMENT_OFFSET).Set(this.offsetPath);
                    railing.HostId = wall.Id;
                    createdRailings.Add((railing, rawData.Item2, pathLoop.hosts));
                }
                catch (Exception e)
                {
                    pathLoop.hosts.ForEach(this.AddFailedRailingHost);
                }
            }
        }
    }

    private void AddUnhostedId(long a)
    {
        this.unhostedIds.Add(new ElementId((int) a));
    }

    /// <summary>
    /// Replaces the first two neighbouring curves of the path that overlap (one intersection
    /// where one holds the other) by one curve from the first's start to the second's end, and
    /// drops the second's host. False when no such pair is left.
    /// </summary>
    private bool MergeOverlappingCurves(ref System.ValueTuple<CurveLoop, List<long>> a)
    {
        var curves = a.Item1.ToList();
        for (var i = 0; i + 1 < curves.Count; i++)
        {
            if (!this.HasSingleIntersection(curves[i], curves[i + 1]))
            {
                continue;
            }

            curves[i] = JoinCurves(curves[i], curves[i + 1]);
            curves.RemoveAt(i + 1);
            a.Item2.RemoveAt(i + 1);
            a.Item1 = CurveLoop.Create(curves);
            return true;
        }

        return false;
    }

    /// <summary>
    /// An arc passes through x's start, the point where the two curves meet; any other curve
    /// becomes a straight line. Only a's type decides which is built.
    /// </summary>
    internal static Curve JoinCurves(Curve a, Curve x)
    {
        var flag = a is Arc;
        Curve result;
        if (flag) { result = Arc.Create(a.GetEndPoint(0), x.GetEndPoint(1), x.GetEndPoint(0)); }
        else
        {
            result = Line.CreateBound(a.GetEndPoint(0), x.GetEndPoint(1));
        }

        return result;
    }

    /// <summary>
    /// Returns true only when the intersection reports Superset with exactly one result.
    /// </summary>
    private bool HasSingleIntersection(Curve a, Curve x)
    {
        this.Log(StringTable.ik(1298267471), StringTable.ik(1298267476));
        SetComparisonResult setComparisonResult = CurveIntersection.Intersect(a, x, out var results);
        var flag                                = setComparisonResult == SetComparisonResult.Superset;
        if (flag)
        {
            var flag2 = results.Size == 1;
            if (flag2) { return true; }
        }

        return false;
    }

    private void AddFailedWallId(long a)
    {
        this.failedWallIds.Add(new ElementId((int) a));
    }

    private void AddFailedRailingHost(long a)
    {
        this.failedWallIds.Add(new ElementId((int) a));
    }

    /// <summary>
    /// Checks each unordered pair of created railings once, so the num != i test always holds;
    /// three railings give the pairs (0,1), (0,2) and (1,2). Each pair is tested by comparing the
    /// first and last path curves of both railings. The HashSet lists a railing once even if it
    /// touches several others, and fewer than two railings give an empty list.
    /// </summary>
    private List<ElementId> FindOverlappingRailings()
    {
        HashSet<ElementId> hashSet = new HashSet<ElementId>();
        var num = 0;
        while (num < this.createdRailings.Count - 1)
        {
            for (var i = num + 1; i < createdRailings.Count; i++)
            {
                if (num != i)
                {
                    var path  = createdRailings[num].Item1.GetPath();
                    var path2 = createdRailings[i].Item1.GetPath();
                    var flag = this.CurvesTouch(path.First(), path2.First()) ||
                               this.CurvesTouch(path.First(), path2.Last()) ||
                               this.CurvesTouch(path.Last(), path2.First()) || this.CurvesTouch(path.Last(), path2.Last());
                    if (flag)
                    {
                        hashSet.Add(createdRailings[num].Item1.Id);
                        hashSet.Add(createdRailings[i].Item1.Id);
                    }
                }
            }

            num++;
        }

        var list = hashSet.ToList();
        return list;
    }

    /// <summary>
    /// Counts as touching for every intersection result except RightEmpty and Superset. The first
    /// Intersect call only feeds the log.
    /// </summary>
    private bool CurvesTouch(Curve a, Curve x)
    {
        this.Log(CurveIntersection.Intersect(a, x, out _));
        SetComparisonResult setComparisonResult = CurveIntersection.Intersect(a, x, out _);
        var flag4 = SetComparisonResult.RightEmpty == setComparisonResult;
        bool result;
        if (flag4) { result = false; }
        else
        {
            var flag5 = SetComparisonResult.Superset == setComparisonResult;
            if (flag5) { result = false; }
            else
            {
                result = true;
            }
        }

        return result;
    }
}
