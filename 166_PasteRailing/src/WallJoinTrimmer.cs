/*
 * Trims one wall's location curve into pieces bounded by the points where the edges of the wall's
 * faces cross it, inside a RailingBuilder session that holds one trimmer per wall. The constructor
 * reads the wall's join ids at both ends and fills JoinIntersections by collecting, pruning,
 * refining and sorting edge crossings, in that order. BuildFaceLoops turns those parameters into
 * per-loop point lists by dropping vertical lines onto face edges. BuildTrimmedCurves bounds a
 * copy of the unbound curve between each loop's first and last point, moving points that sit at a
 * joined end to the lowest face hit there. FaceLoops, StartParameters and EndParameters are public
 * and are not filled by the class itself, so BuildTrimmedCurves sees only what was assigned to
 * them before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class WallJoinTrimmer
{
    /// <summary>
    /// Owning builder: its segments list supplies the other walls' trimmers for join lookups, and
    /// failedWallIds receives this wall when its only face loop yields too few points.
    /// </summary>
    public RailingBuilder Session;

    /// <summary>
    /// Integer form of the wall id, the key that other trimmers match against their StartJoinIds
    /// and EndJoinIds.
    /// </summary>
    public long WallId;

    public ElementId WallElementId;

    public Wall Wall;

    public Curve WallCurve;

    public Curve NormalizedCurve;

    /// <summary>
    /// Unbounded copy, so edge crossings past the wall's own ends can still be hit and the curve
    /// can be bounded anew for each loop.
    /// </summary>
    public Curve UnboundCurve;

    public List<Face> Faces;

    public List<long> StartJoinIds = new List<long>();

    public List<long> EndJoinIds = new List<long>();

    /// <summary>
    /// Pairs of (parameter on the wall curve, face edge crossing it), deduplicated, pruned and
    /// sorted ascending by the constructor.
    /// </summary>
    public List<ValueTuple<double, Curve>> JoinIntersections = new List<ValueTuple<double, Curve>>();

    /// <summary>
    /// Matched by exact double equality in SnapToJoinEnd; a face-loop point whose parameter appears
    /// here is treated as lying at the wall's start.
    /// </summary>
    public List<double> StartParameters = new List<double>();

    public List<double> EndParameters = new List<double>();

    /// <summary>
    /// Each entry pairs a flag, true when the loop's first and last point heights differ by less
    /// than AlignmentTolerance, with that loop's points in parameter order.
    /// </summary>
    public List<ValueTuple<bool, List<ValueTuple<double, XYZ>>>> FaceLoops = new List<ValueTuple<bool, List<ValueTuple<double, XYZ>>>>();

    public List<Curve> PendingCurves = new List<Curve>();

    /// <summary>
    /// Start point, end point, trimmed curve and level flag for each kept curve; it stays
    /// index-aligned with the list BuildTrimmedCurves returns because RemoveDuplicateCurves deletes
    /// from both at the same indices.
    /// </summary>
    public List<ValueTuple<XYZ, XYZ, Curve, bool>> TrimRecords = new List<ValueTuple<XYZ, XYZ, Curve, bool>>();

    public WallJoinTrimmer(Wall wall, RailingBuilder session)
    {
        this.Session = session;
        this.WallElementId = wall.Id;
        this.WallId = wall.Id.IntegerValue;
        this.Wall = wall;
        LocationCurve locationCurve = wall.Location as LocationCurve;
        this.WallCurve = locationCurve.Curve;
        // A clone is passed so WallCurve itself is not handed to the flattening helper.
        this.NormalizedCurve = GeometryExtensions.FlattenToGround(this.WallCurve.Clone());
        this.UnboundCurve = this.NormalizedCurve.Clone();
        this.UnboundCurve.MakeUnbound();
        this.Faces = WallFaceExtractor.GetUpFacingWallFaces(this.Wall);
        // Ids of elements joined at end 0 with the wall's own id removed; Except also drops
        // repeated ids.
        this.StartJoinIds = Enumerable.ToList(Enumerable.Except(Enumerable.Select<Element, long>(Enumerable.Cast<Element>(locationCurve.get_ElementsAtJoin(0)), (Element p0) => p0.Id.IntegerValue), new List<long>
        {
            this.WallId
        }));
        this.EndJoinIds = Enumerable.ToList(Enumerable.Except(Enumerable.Select<Element, long>(Enumerable.Cast<Element>(locationCurve.get_ElementsAtJoin(1)), (Element p0) => p0.Id.IntegerValue), new List<long>
        {
            this.WallId
        }));
        // Each step works on the previous result: pruning compares the collected edges, refinement
        // rewrites their parameters, and sorting orders by the final parameters.
        this.JoinIntersections = this.CollectJoinIntersections();
        this.RemoveOverlappingIntersections();
        this.RefineIntersectionParameters();
        this.SortIntersectionsByParameter();
    }

    /// <summary>
    /// Returns the parameters on this wall where one of its crossing edges touches a crossing edge
    /// of a wall joined at the given end (0 for start, any other value for end). Values are copied
    /// exactly from JoinIntersections, so they compare equal to the parameters carried by face-loop
    /// points; repeats collapse through a HashSet.
    /// </summary>
    public List<double> CollectJoinParameters(int end)
    {
        bool flag = end.Equals(0);
        List<long> list;
        if (flag)
        {
            list = this.StartJoinIds;
        }
        else
        {
            list = this.EndJoinIds;
        }
        // Only trimmers present in the session contribute, so a joined element without a trimmer
        // adds nothing.
        List<WallJoinTrimmer> list2 = Enumerable.ToList(Enumerable.Where(this.Session.segments, (WallJoinTrimmer i) => list.Contains(i.WallId)));
        List<ValueTuple<double, Curve>> list3 = Enumerable.ToList(Enumerable.SelectMany(list2, (WallJoinTrimmer p0) => p0.JoinIntersections));
        List<double> list4 = new List<double>();
        foreach (ValueTuple<double, Curve> valueTuple in list3)
        {
            foreach (ValueTuple<double, Curve> valueTuple2 in this.JoinIntersections)
            {
                IntersectionResultArray intersectionResults;
                // Any result other than Disjoint counts as touching, and each such pair adds this
                // wall's parameter.
                bool flag2 = CurveIntersection.Intersect(valueTuple2.Item2, valueTuple.Item2, out intersectionResults) != SetComparisonResult.Disjoint;
                if (flag2)
                {
                    list4.Add(valueTuple2.Item1);
                }
            }
        }
        list4 = Enumerable.ToList(Enumerable.ToHashSet(list4));
        return list4;
    }

    /// <summary>
    /// A vertical line is dropped at each join parameter, and wherever it meets a loop curve at
    /// exactly one point, that point is kept with its parameter. The outer loop walks the lines in
    /// ascending parameter order, so each list comes out ordered by parameter.
    /// </summary>
    public List<ValueTuple<bool, List<ValueTuple<double, XYZ>>>> BuildFaceLoops()
    {
        List<ValueTuple<Line, double>> list = new List<ValueTuple<Line, double>>();
        foreach (ValueTuple<double, Curve> valueTuple in this.JoinIntersections)
        {
            // Raw, non-normalized evaluation, matching the parameters that
            // SortIntersectionsByParameter left in JoinIntersections.
            XYZ xyz = this.WallCurve.Evaluate(valueTuple.Item1, false);
            Line item = Line.CreateUnbound(xyz, XYZ.BasisZ);
            list.Add(new ValueTuple<Line, double>(item, valueTuple.Item1));
        }
        List<ValueTuple<bool, List<ValueTuple<double, XYZ>>>> list2 = new List<ValueTuple<bool, List<ValueTuple<double, XYZ>>>>();
        foreach (Face face in this.Faces)
        {
            foreach (CurveLoop curveLoop in face.GetEdgesAsCurveLoops())
            {
                List<ValueTuple<double, XYZ>> list3 = new List<ValueTuple<double, XYZ>>();
                foreach (ValueTuple<Line, double> valueTuple2 in list)
                {
                    foreach (Curve curve in curveLoop)
                    {
                        IntersectionResultArray intersectionResults;
                        bool flag = CurveIntersection.Intersect(curve, valueTuple2.Item1, out intersectionResults) == SetComparisonResult.Overlap;
                        if (flag)
                        {
                            List<IntersectionResult> list4 = Enumerable.ToList(Enumerable.Cast<IntersectionResult>(intersectionResults));
                            // A curve meeting the line at more than one point is skipped.
                            bool flag2 = list4.Count.Equals(1);
                            if (flag2)
                            {
                                list3.Add(new ValueTuple<double, XYZ>(valueTuple2.Item2, Enumerable.First(list4).XYZPoint));
                            }
                        }
                    }
                }
                bool flag3 = Collections2.jl<ValueTuple<double, XYZ>>(list3);
                if (flag3)
                {
                    // Only the first and last points' Z are compared; for example 3.000 and 3.0004
                    // count as level when AlignmentTolerance exceeds 0.0004.
                    bool item2 = Math.Abs(Enumerable.First(list3).Item2.Z - Enumerable.Last(list3).Item2.Z) < ToleranceSettings.AlignmentTolerance;
                    list2.Add(new ValueTuple<bool, List<ValueTuple<double, XYZ>>>(item2, list3));
                }
            }
        }
        return list2;
    }

    /// <summary>
    /// Bounds a fresh copy of UnboundCurve between the snapped first and last point of each
    /// FaceLoops entry. Curves longer than SlopeLimit are kept along with a TrimRecords entry.
    /// TrimRecords must be empty on entry so that its indices match the returned list when
    /// RemoveDuplicateCurves deletes from both.
    /// </summary>
    public List<Curve> BuildTrimmedCurves()
    {
        List<Curve> list = new List<Curve>();
        foreach (ValueTuple<bool, List<ValueTuple<double, XYZ>>> valueTuple in this.FaceLoops)
        {
            bool flag = valueTuple.Item2.Count > 1;
            if (flag)
            {
                Curve curve = this.UnboundCurve.Clone();
                ValueTuple<double, XYZ> valueTuple2 = this.SnapToJoinEnd(Enumerable.First(valueTuple.Item2));
                ValueTuple<double, XYZ> valueTuple3 = this.SnapToJoinEnd(Enumerable.Last(valueTuple.Item2));
                // Only the parameters are swapped, for example 5.2 and 1.3 become 1.3 to 5.2,
                // while the points keep loop order in TrimRecords.
                bool flag2 = valueTuple2.Item1 > valueTuple3.Item1;
                if (flag2)
                {
                    double num = valueTuple2.Item1;
                    valueTuple2.Item1 = valueTuple3.Item1;
                    valueTuple3.Item1 = num;
                }
                try
                {
                    // If MakeBound rejects the parameters, the catch below counts it in
                    // ToleranceSettings.Mode and notes it in Caption, and the loop goes on.
                    curve.MakeBound(valueTuple2.Item1, valueTuple3.Item1);
                    bool flag3 = curve.ApproximateLength > ToleranceSettings.SlopeLimit;
                    if (flag3)
                    {
                        list.Add(curve);
                        this.TrimRecords.Add(new ValueTuple<XYZ, XYZ, Curve, bool>(valueTuple2.Item2, valueTuple3.Item2, curve, valueTuple.Item1));
                    }
                    else
                    {
                        // A piece that is too short is dropped; Mode counts it and Caption gets
                        // its length rounded to four places.
                        ToleranceSettings.Mode++;
                        ToleranceSettings.Caption += StringTable.ik(1298267567) + Math.Round(curve.ApproximateLength, 4).ToString();
                    }
                }
                catch (Exception)
                {
                    ToleranceSettings.Mode++;
                    ToleranceSettings.Caption += StringTable.ik(1298267573);
                }
            }
            else
            {
                // A loop with one or no points marks the wall as failed only when it is the wall's
                // sole loop; otherwise that loop is just skipped.
                bool flag4 = this.FaceLoops.Count.Equals(1);
                if (flag4)
                {
                    this.Session.failedWallIds.Add(this.WallElementId);
                }
            }
        }
        list = this.RemoveDuplicateCurves(list);
        return list;
    }

    /// <summary>
    /// Compares each pair i&lt;j and marks j when the result is Superset, or when it is Equal and
    /// j's end parameters match i's in either order or lie within i's range; for example, i over 0
    /// to 10 and j over 2 to 8 marks j. With zero or one curve nothing is compared.
    /// </summary>
    private List<Curve> RemoveDuplicateCurves(List<Curve> curves)
    {
        List<int> list = new List<int>();
        int num = 0;
        while (num < curves.Count - 1)
        {
            int num2 = num + 1;
            int num3;
            do
            {
                IntersectionResultArray intersectionResults;
                SetComparisonResult setComparisonResult = CurveIntersection.Intersect(curves[num], curves[num2], out intersectionResults);
                bool flag = setComparisonResult == SetComparisonResult.Superset;
                if (flag)
                {
                    list.Add(num2);
                }
                else
                {
                    bool flag2 = setComparisonResult == SetComparisonResult.Equal;
                    if (flag2)
                    {
                        double endParameter = curves[num].GetEndParameter(0);
                        double endParameter2 = curves[num].GetEndParameter(1);
                        double endParameter3 = curves[num2].GetEndParameter(0);
                        double endParameter4 = curves[num2].GetEndParameter(1);
                        bool flag3 = endParameter == endParameter3 && endParameter2 == endParameter4 || endParameter == endParameter4 && endParameter2 == endParameter3;
                        if (flag3)
                        {
                            list.Add(num2);
                        }
                        bool flag4 = endParameter <= endParameter3 && endParameter2 >= endParameter4;
                        if (flag4)
                        {
                            list.Add(num2);
                        }
                    }
                }
                num3 = num2;
                num2 = num3 + 1;
            }
            while (num3 + 1 < curves.Count);
            num++;
        }
        // The HashSet drops indices marked twice; removing from the highest index down keeps the
        // remaining indices valid for both lists.
        list = Enumerable.ToList(Enumerable.ToHashSet(list));
        list.Sort();
        list.Reverse();
        int num4 = -1;
        foreach (int num5 in list)
        {
            bool flag5 = num5 == num4;
            if (!flag5)
            {
                curves.RemoveAt(num5);
                this.TrimRecords.RemoveAt(num5);
            }
        }
        return curves;
    }

    /// <summary>
    /// Leaves the point unchanged unless its parameter is listed in StartParameters or
    /// EndParameters. In that case it returns the wall curve's end parameter at that end, paired
    /// with the lowest point where a vertical line through the end meets this wall's faces or those
    /// of the walls joined there. An Arc or Ellipse listed at both ends keeps the point, while any
    /// other curve listed at both ends snaps to end 1.
    /// </summary>
    private ValueTuple<double, XYZ> SnapToJoinEnd(ValueTuple<double, XYZ> point)
    {
        int num = this.StartParameters.IndexOf(point.Item1);
        int num2 = this.EndParameters.IndexOf(point.Item1);
        bool flag = (this.WallCurve is Arc || this.WallCurve is Ellipse) && num != -1 && num2 != -1;
        ValueTuple<double, XYZ> result;
        if (flag)
        {
            result = point;
        }
        else
        {
            int num3 = -1;
            bool flag2 = num != -1;
            if (flag2)
            {
                num3 = 0;
            }
            bool flag3 = num2 != -1;
            if (flag3)
            {
                num3 = 1;
            }
            bool flag4 = num3 != -1;
            if (flag4)
            {
                // Faces starts as this wall's own list; the Add methods swap in new lists, so the
                // wall's list is left as is.
                JoinContext context = new JoinContext();
                context.Owner = this;
                XYZ endPoint = this.WallCurve.GetEndPoint(num3);
                context.JoinLine = Line.CreateUnbound(endPoint, new XYZ(0.0, 0.0, 1.0));
                context.Faces = this.Faces;
                bool flag5 = num3.Equals(0);
                if (flag5)
                {
                    this.StartJoinIds.ForEach(context.AddStartJoinFaces);
                }
                else
                {
                    this.EndJoinIds.ForEach(context.AddEndJoinFaces);
                }
                context.EndPoints = new List<XYZ>();
                Enumerable.ToList(Enumerable.ToHashSet(context.Faces)).ForEach(context.AddFacePoints);
                // Ascending by Z, so First picks the lowest hit.
                context.EndPoints.Sort(CompareXyz);
                try
                {
                    // With no face hits, First throws and the catch keeps the original point.
                    result = new ValueTuple<double, XYZ>(this.WallCurve.GetEndParameter(num3), Enumerable.First(context.EndPoints));
                }
                catch (Exception)
                {
                    result = point;
                }
            }
            else
            {
                result = point;
            }
        }
        return result;
    }

    /// <summary>
    /// Each edge is tessellated, flattened to Z = 0 and walked segment by segment until one crosses
    /// UnboundCurve; the U parameter of that first hit is recorded with the edge. A segment that
    /// can't be built or intersected leaves the start point in place, so the next segment spans the
    /// gap. Entries with identical parameters keep only the first.
    /// </summary>
    private List<ValueTuple<double, Curve>> CollectJoinIntersections()
    {
        List<Curve> list = Enumerable.ToList(Enumerable.SelectMany(this.Faces, (Face p0) => p0.GetEdgesAsCurveLoops().SelectMany((CurveLoop p1) => p1)));
        // Triple gives value equality on the start coordinates, so edges starting at exactly the
        // same point collapse to the first one.
        list = Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(list, (Curve p0) => new Triple<double, double, double>(p0.GetEndPoint(0).X, p0.GetEndPoint(0).Y, p0.GetEndPoint(0).Z)), (IGrouping<Triple<double, double, double>, Curve> p0) => Enumerable.First(p0)));
        List<ValueTuple<double, Curve>> list2 = new List<ValueTuple<double, Curve>>();
        foreach (Curve curve in list)
        {
            List<XYZ> list3 = Enumerable.ToList(Enumerable.Select(curve.Tessellate(), (XYZ p0) => GeometryExtensions.WithZ(p0, 0.0)));
            XYZ xyz = Enumerable.First(list3);
            for (int i = 1; i < list3.Count; i++)
            {
                try
                {
                    Line line = Line.CreateBound(xyz, list3[i]);
                    IntersectionResultArray intersectionResults;
                    SetComparisonResult setComparisonResult = CurveIntersection.Intersect(this.UnboundCurve, line, out intersectionResults);
                    bool flag = setComparisonResult == SetComparisonResult.Overlap;
                    if (flag)
                    {
                        List<IntersectionResult> list4 = Enumerable.ToList(Enumerable.Cast<IntersectionResult>(intersectionResults));
                        list2.Add(new ValueTuple<double, Curve>(Enumerable.First(list4).UVPoint.U, curve));
                        break;
                    }
                    else
                    {
                        // No hit, so the walk advances and the next segment starts where this one
                        // ended.
                        xyz = list3[i];
                    }
                }
                catch (Exception)
                {
                    bool flag2 = i.Equals(list3.Count - 1);
                    if (flag2)
                    {
                        try
                        {
                            xyz = list3[i - 1];
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }
        list2 = Enumerable.ToList(Enumerable.Select(Enumerable.GroupBy(list2, (ValueTuple<double, Curve> p0) => p0.Item1), (IGrouping<double, ValueTuple<double, Curve>> p0) => Enumerable.First(p0)));
        return list2;
    }

    /// <summary>
    /// Drops both entries of every pair of edges whose intersection reports Overlap. For example,
    /// with 0 crossing 1 and 1 crossing 2, the marks 0,1,1,2 are removed as 2,1,0, and num4 skips
    /// the repeated 1. Removing from the highest index keeps the lower indices valid.
    /// </summary>
    private void RemoveOverlappingIntersections()
    {
        List<int> list = new List<int>();
        int num = 0;
        while (num < this.JoinIntersections.Count - 1)
        {
            int num2 = num + 1;
            int num3;
            do
            {
                IntersectionResultArray intersectionResults;
                SetComparisonResult setComparisonResult = CurveIntersection.Intersect(this.JoinIntersections[num].Item2, this.JoinIntersections[num2].Item2, out intersectionResults);
                bool flag = setComparisonResult == SetComparisonResult.Overlap;
                if (flag)
                {
                    list.Add(num);
                    list.Add(num2);
                }
                num3 = num2;
                num2 = num3 + 1;
            }
            while (num3 + 1 < this.JoinIntersections.Count);
            num++;
        }
        list.Sort();
        list.Reverse();
        int num4 = -1;
        foreach (int num5 in list)
        {
            bool flag2 = num5 == num4;
            if (!flag2)
            {
                this.JoinIntersections.RemoveAt(num5);
                num4 = num5;
            }
        }
    }

    /// <summary>
    /// Replaces each parameter with the U of the first hit between UnboundCurve and the whole
    /// unflattened edge; when that throws or reports no Overlap, the tessellation estimate stays.
    /// </summary>
    private void RefineIntersectionParameters()
    {
        int num = 0;
        while (num < this.JoinIntersections.Count)
        {
            try
            {
                IntersectionResultArray intersectionResults;
                SetComparisonResult setComparisonResult = CurveIntersection.Intersect(this.UnboundCurve, this.JoinIntersections[num].Item2, out intersectionResults);
                bool flag = setComparisonResult == SetComparisonResult.Overlap;
                if (flag)
                {
                    List<IntersectionResult> list = Enumerable.ToList(Enumerable.Cast<IntersectionResult>(intersectionResults));
                    this.JoinIntersections[num] = new ValueTuple<double, Curve>(Enumerable.First(list).UVPoint.U, this.JoinIntersections[num].Item2);
                }
            }
            catch (Exception)
            {
            }
            num++;
        }
    }

    /// <summary>
    /// Each parameter goes through WallCurve's normalized form and back to a raw parameter before
    /// an ascending sort; BuildFaceLoops relies on this order for the point order within each loop.
    /// </summary>
    private void SortIntersectionsByParameter()
    {
        List<ValueTuple<double, Curve>> list = new List<ValueTuple<double, Curve>>();
        foreach (ValueTuple<double, Curve> valueTuple in this.JoinIntersections)
        {
            double num = this.WallCurve.ComputeNormalizedParameter(valueTuple.Item1);
            double item = this.WallCurve.ComputeRawParameter(num);
            list.Add(new ValueTuple<double, Curve>(item, valueTuple.Item2));
        }
        list.Sort(Comparer<ValueTuple<double, Curve>>.Create((ValueTuple<double, Curve> a, ValueTuple<double, Curve> b) => a.Item1.CompareTo(b.Item1)));
        this.JoinIntersections = list;
    }

    /// <summary>
    /// Lowest first, so that the first end point is the lowest one.
    /// </summary>
    private static int CompareXyz(XYZ a, XYZ b)
    {
        return a.Z.CompareTo(b.Z);
    }

    private sealed partial class JoinContext
    {
        public List<Face> Faces;

        public Line JoinLine;

        public List<XYZ> EndPoints;

        public WallJoinTrimmer Owner;

        public Action<WallJoinTrimmer> StartHandler;

        public Action<WallJoinTrimmer> EndHandler;

        /// <summary>
        /// Adds the faces of the wall joined at the start, when the session holds it.
        /// </summary>
        public void AddStartJoinFaces(long wallId)
        {
            // Concat followed by ToList builds a new list, so the list Faces pointed to before is
            // not modified.
            this.Faces = this.Faces.Concat(this.Owner.Session.segments.Where(s => s.WallId == wallId).SelectMany(s => s.Faces)).ToList();
        }

        /// <summary>
        /// Adds the faces of the wall joined at the end, when the session holds it.
        /// </summary>
        public void AddEndJoinFaces(long wallId)
        {
            this.Faces = this.Faces.Concat(this.Owner.Session.segments.Where(s => s.WallId == wallId).SelectMany(s => s.Faces)).ToList();
        }

        /// <summary>
        /// Adds the points where the vertical line through the wall end crosses the face.
        /// </summary>
        public void AddFacePoints(Face face)
        {
            IntersectionResultArray intersectionResults;
            if (face.Intersect(this.JoinLine, out intersectionResults) == SetComparisonResult.Overlap)
            {
                // Every hit point is kept, including several from the same face.
                this.EndPoints.AddRange(intersectionResults.Cast<IntersectionResult>().Select(r => r.XYZPoint));
            }
        }
    }
}
