/*
 * Edits planar outlines in Clipper2 integer space, scaling Revit coordinates up by 100000 and back
 * down by 1e-05. MergeOffsetLoops inflates each loop, links the loops whose inflations intersect
 * with a union-find, and fuses each linked group by growing and then shrinking it by one distance.
 * TrimOverlaps and RemoveCoveredLoops test pairs of LoopNode outlines. When one lies within a gap
 * of another, Exclude cuts it out, the edited node is marked as a hole and, in RemoveCoveredLoops,
 * the child is also dropped. MapType supplies the gap width.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using SoftscapeArea.Entities.Groups;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities; // 106's planting families and groups
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;

internal static class CurveLoopOffsetter
{
    internal static List<Autodesk.Revit.DB.CurveLoop> MergeOffsetLoops(List<LoopNode> loopsWithOverhang, LoopNode parent)
    {
        // Null or empty input yields an empty list, never null.
        if (loopsWithOverhang == null || !loopsWithOverhang.Any())
            return new List<Autodesk.Revit.DB.CurveLoop>();

        double extendedOffset = 0.0;
        if (parent?.GetPlane() != null)
            extendedOffset = MapType(parent.GetPlane().GetBoundaryStyle(), parent.GetPlane().GetBoundaryGap());

        // The floor of 0.001 means loops with no boundary gap still get a small inflation, so
        // outlines that only touch still intersect after inflation.
        if (extendedOffset < 0.001)
            extendedOffset = 0.001;

        var overLappableLoops = new List<PolygonEntry>();
        for (int i = 0; i < loopsWithOverhang.Count; i++)
        {
            // Each outline is tessellated, points closer than 1e-06 are dropped, and coordinates
            // are multiplied by 100000 into integers; for example, 1.5 becomes 150000.
            var path64 = new Path64(
                RevitGeometryExtensions.RemoveClosePoints(
                        loopsWithOverhang[i].GetOutline().SelectMany(curve => curve.Tessellate()), 1e-06)
                    .Select(x => new Point64(x.X * 100000d, x.Y * 100000d))
            );

            // Paths with fewer than three points enclose no area and are skipped, so entry
            // positions may differ from input positions.
            if (path64.Count >= 3)
            {
                var entry = new PolygonEntry();
                // GetParent passes Depth2() into Find, so the position stored here serves as the
                // entry's union-find index.
                entry.Depth2(overLappableLoops.Count);
                entry.Outline2(path64);
                entry.Area2(extendedOffset);
                overLappableLoops.Add(entry);
            }
        }

        if (!overLappableLoops.Any())
            return new List<Autodesk.Revit.DB.CurveLoop>();

        // This is the union-find parent array; every entry starts as its own root.
        int[] group = Enumerable.Range(0, overLappableLoops.Count).ToArray();
        double SNAP = 100000d;
        // Every pair is tested once, and each test runs two offsets and an intersection, so the
        // cost grows with the square of the loop count.
        for (int i = 0; i < overLappableLoops.Count; i++)
        for (int j = i + 1; j < overLappableLoops.Count; j++)
        {
            var loop_i = overLappableLoops[i];
            var loop_j = overLappableLoops[j];
            // Example: with entries 0, 1 and 2 where 2 overlaps both others, Merge(0,2) sets
            // group[2]=0. Merge(1,2) then finds roots 1 and 0 and sets group[0]=1, so all three
            // share root 1.
            if (Overlap(loop_i, loop_j, SNAP))
                Merge(i, j);
        }

        // Grouping happens by final root, which is only settled after all merges have run.
        var groups = overLappableLoops.GroupBy(GetParent);
        var unitedCurveLoops = new List<Autodesk.Revit.DB.CurveLoop>();

        foreach (var group_i in groups)
        {
            var loops = group_i.ToList();
            // A lone loop goes straight back to a CurveLoop, with 1e-05 undoing the 100000 scale.
            if (loops.Count == 1)
            {
                var single = CurveLoopFromPath(loops[0].GetOutline(), 1e-05);
                if (single != null)
                    unitedCurveLoops.Add(single);

                continue;
            }

            // The largest per-entry distance in the group drives the closing.
            double mergeOffset = loops.Max(x => x.GetArea());
            var inputPaths = new Paths64(0);
            foreach (var loop in loops)
                inputPaths.Add(loop.GetOutline());

            var offset1 = new ClipperOffset(2d, 0d, false, false);
            offset1.AddPaths(inputPaths, JoinType.Miter, EndType.Polygon);
            offset1.MiterLimit = 2d;
            // Growing the group's paths unions them and bridges gaps up to about twice the
            // distance. Shrinking by the same amount then restores the outer boundary while the
            // filled bridges remain. Miter joins with limit 2 keep most corners sharp.
            var unionOffset = offset1.Execute(+mergeOffset * SNAP);

            var offset2 = new ClipperOffset(2d, 0d, false, false);
            offset2.AddPaths(unionOffset, JoinType.Miter, EndType.Polygon);
            offset2.MiterLimit = 2d;
            var result = offset2.Execute(-mergeOffset * SNAP);
            // Vertices deviating less than 2 integer units (2e-05 in model units) are removed to
            // drop noise from the round trip.
            var simplifiedResult = Clipper.SimplifyPaths(result, 2d, false);

            foreach (var path in simplifiedResult)
            {
                var cl = CurveLoopFromPath(path, 1e-05);
                if (cl != null)
                    unitedCurveLoops.Add(cl);
            }
        }

        return unitedCurveLoops;

        // Find follows parent links to the root without compressing paths.
        int Find(int index)
        {
            while (group[index] != index)
                index = group[index];
            return index;
        }

        void Merge(int first, int second)
        {
            var rootFirst = Find(first);
            var rootSecond = Find(second);
            // Hanging the second root under the first joins the two sets; pairs that already share
            // a root are left unchanged.
            if (rootFirst != rootSecond)
                group[rootSecond] = rootFirst;
        }

        int GetParent(PolygonEntry entry)
        {
            return Find(entry.Depth2());
        }
    }

    /// <summary>
    /// Each outline is inflated with square corners by its own GetArea() value times snap, and the
    /// two inflations are intersected. A non-empty intersection counts as overlap, and an inflation
    /// that comes out empty reports none.
    /// </summary>
    private static bool Overlap(PolygonEntry loop1, PolygonEntry loop2, double snap)
    {
        var co1 = new ClipperOffset(2d, 0d, false, false);
        co1.AddPath(loop1.GetOutline(), JoinType.Square, EndType.Polygon);
        var inflated1 = co1.Execute(loop1.GetArea() * snap);
        co1.Clear();

        co1.AddPath(loop2.GetOutline(), JoinType.Square, EndType.Polygon);
        var inflated2 = co1.Execute(loop2.GetArea() * snap);

        if (inflated1.Count == 0 || inflated2.Count == 0)
            return false;
        var clipper = new Clipper64();
        clipper.AddSubject(inflated1);
        clipper.AddClip(inflated2);

        var result = new Paths64(0);
        clipper.Execute(ClipType.Intersection, FillRule.NonZero, result);
        return result.Count > 0;
    }

    private static Autodesk.Revit.DB.CurveLoop CurveLoopFromPath(Clipper2Lib.Path64 path, double precision)
    {
        List<Autodesk.Revit.DB.XYZ> pts = new List<Autodesk.Revit.DB.XYZ>();
        foreach (Clipper2Lib.Point64 pt in path)
            pts.Add(new Autodesk.Revit.DB.XYZ(pt.X * precision, pt.Y * precision, 0));

        var cl = CurveLoopGeometry.BuildLoopFromPoints(pts, 0d);
        // Loops that fail to build, are empty or enclose an area of 1e-6 or less yield null.
        if (cl != null && cl.Any() && CurveLoopGeometry.GetLoopArea(cl) > 1e-6)
            return cl;

        return null;
    }

    internal static List<LoopNode> TrimOverlaps(
        List<LoopNode> loops)
    {
        if (loops == null || !loops.Any()) return new List<LoopNode>();
        // The list is copied but not the nodes, so outlines edited below through orderedLoops
        // appear in the returned list, which keeps input order.
        var processedLoops = loops.Select(x => x).ToList();
        // Each node is wrapped with its index and outline area, then the wrappers are sorted by
        // yx().
        var orderedLoops = processedLoops.Select((x, index) => new RankedItem<LoopNode, int, double>(x,
                index,
                CurveLoopGeometry.GetLoopArea(x.GetOutline())))
            .OrderBy(y => y.yx())
            .ToList();

        for (int i = 0; i < orderedLoops.Count; i++)
        {
            var loopWithOffset = orderedLoops[i].wj();

            // A loop is only cut by loops earlier in the sorted list, so each pair is handled once
            // and in one direction.
            for (int j = i + 1; j < orderedLoops.Count; j++)
            {
                var loopWithoutOffset = orderedLoops[j].wj();
                if (CurveLoopGeometry.AreLoopsApart(loopWithOffset.GetOutline(), loopWithoutOffset.GetOutline()))
                {
                    var offsetValue = 0.0;
                    if (loopWithoutOffset.GetPlane() != null)
                    {
                        offsetValue = MapType(loopWithoutOffset.GetPlane().GetBoundaryStyle(), loopWithoutOffset.GetPlane().GetBoundaryGap());
                    }

                    // The gap is twice the later loop's MapType width plus the default tolerance,
                    // at least 0.001; a Cloud boundary of width 0.5 gives 0.6 plus the tolerance.
                    var SNAP = 2 * offsetValue + AppConfig.DefaultTolerance;
                    if (SNAP < 0.001)
                        SNAP = 0.001;

                    if (Overlap(loopWithOffset.GetOutline(), loopWithoutOffset.GetOutline(), SNAP, 100000d))
                    {
                        // The earlier loop is subtracted from the later one. Only a non-empty
                        // result replaces the later node's outline and marks it as a hole, so one
                        // node can be cut by several earlier loops in turn.
                        var foldCl = Exclude(loopWithoutOffset.GetOutline(), loopWithOffset.GetOutline(), SNAP, 100000d);
                        if (foldCl != null && foldCl.Any())
                        {
                            loopWithoutOffset.SetOutline2(foldCl);
                            loopWithoutOffset.SetIsHole(true);
                        }
                    }
                }
            }
        }

        return processedLoops;
    }

    internal static List<LoopNode> RemoveCoveredLoops(
        List<LoopNode> extendedLoops)
    {
        if (extendedLoops == null || !extendedLoops.Any()) return new List<LoopNode>();
        // Only the list is copied; the nodes are edited in place.
        var processedExtended = extendedLoops.Select(x => x).ToList();

        foreach (var extended_i in processedExtended)
        {
            var originalList = extended_i.GetChildren();
            if (originalList == null || !originalList.Any()) continue;
            // Counting down keeps the indices below j valid if RemoveAt shrinks this same list.
            for (int j = originalList.Count - 1; j >= 0; j--)
            {
                var orig_j = originalList[j];
                // Only children flagged by IsClip for which AreLoopsApart returns true are
                // processed.
                if (!orig_j.IsClip() || !CurveLoopGeometry.AreLoopsApart(orig_j.GetOutline(), extended_i.GetOutline()))
                    continue;

                var offsetValue = 0.0;
                if (extended_i.GetPlane() != null)
                    offsetValue = MapType(extended_i.GetPlane().GetBoundaryStyle(), extended_i.GetPlane().GetBoundaryGap());
                // The gap comes from the parent node's plane, not the child's.
                var extendedOffset = 2 * offsetValue + AppConfig.DefaultTolerance;
                if (extendedOffset < 0.001)
                    extendedOffset = 0.001;

                if (!Overlap(orig_j.GetOutline(), extended_i.GetOutline(), extendedOffset, 100000d))
                    continue;

                // Here the parent is cut: the child's outline is removed from it, the parent
                // becomes a hole, and the child leaves the children list.
                var foldCl = Exclude(extended_i.GetOutline(), orig_j.GetOutline(), extendedOffset, 100000d);
                if (foldCl == null || !foldCl.Any())
                    continue;

                extended_i.SetOutline2(foldCl);
                extended_i.SetIsHole(true);
                extended_i.GetChildren().RemoveAt(j);
            }
        }

        return processedExtended;
    }

    /// <summary>
    /// cl1 is grown by offset with round joins, and cl2 is clipped against it as an open polyline.
    /// The result is true when any part of cl2's boundary falls inside the grown area.
    /// </summary>
    private static bool Overlap(Autodesk.Revit.DB.CurveLoop cl1, Autodesk.Revit.DB.CurveLoop cl2, double offset,
        double snap)
    {
        Path64 path1 = ToPath64(cl1, snap);
        Path64 path2 = ToPath64(cl2, snap);

        // Repeating the first point closes cl2's boundary so its last edge is tested too.
        if (path2.Count > 0)
            path2.Add(path2[0]);

        var co = new ClipperOffset(2d, 0d, false, false);
        co.AddPath(path1, JoinType.Round, EndType.Polygon);
        Paths64 expandend = co.Execute(offset * snap);

        var clipper = new Clipper64();
        clipper.AddClip(expandend);
        clipper.AddOpenSubject(path2);

        Paths64 closed = new Paths64(0);
        Paths64 open = new Paths64(0);
        clipper.Execute(ClipType.Intersection, FillRule.NonZero, closed, open);
        return open.Count > 0;
    }

    private static Autodesk.Revit.DB.CurveLoop Exclude(Autodesk.Revit.DB.CurveLoop source, Autodesk.Revit.DB.CurveLoop slice,
        double offset, double snap)
    {
        // Slice is subtracted from source first; an empty difference returns null.
        Path64 path1 = ToPath64(source, snap);
        Path64 path2 = ToPath64(slice, snap);
        Clipper64 clipper = new Clipper64();
        clipper.AddSubject(path1);
        clipper.AddClip(path2);
        Paths64 difference = new Paths64(0);
        clipper.Execute(ClipType.Difference, FillRule.NonZero, difference);
        if (difference.Count == 0)
            return null;

        var co = new ClipperOffset(2d, 0d, false, false);
        co.AddPaths(difference, JoinType.Miter, EndType.Polygon);
        co.MiterLimit = 5.0;
        // Shrinking by 1.01 times offset and then growing by 1.02 times removes parts of the
        // difference thinner than about twice offset, and lets the surviving parts reach slightly
        // beyond their former edges.
        Paths64 contract = co.Execute(-(offset * 1.01) * snap);

        co.Clear();
        co.AddPaths(contract, JoinType.Miter, EndType.Polygon);
        co.MiterLimit = 5.0;

        var expanded = co.Execute(offset * 1.02 * snap);

        clipper.Clear();
        // The regrown shape is clipped back inside source, and then slice is subtracted again,
        // because growing can spill past both.
        clipper.AddSubject(expanded);
        clipper.AddClip(path1);
        var subj = new Paths64(0);
        clipper.Execute(ClipType.Intersection, FillRule.NonZero, subj);

        clipper.Clear();
        clipper.AddSubject(subj);
        clipper.AddClip(path2);
        var closed = new Paths64(0);
        clipper.Execute(ClipType.Difference, FillRule.NonZero, closed);

        if (closed.Count == 0)
            return null;

        // Only the largest remaining piece is kept; 1.0/snap converts back, so snap 100000 gives
        // 1e-05.
        return CurveLoopFromPath(closed.OrderByDescending(x => Clipper.Area(x)).First(), 1.0 / snap);
    }

    private static Path64 ToPath64(Autodesk.Revit.DB.CurveLoop cl, double precision)
    {
        var pointsXYZ = RevitGeometryExtensions.RemoveClosePoints(
            cl.SelectMany(x => x.Tessellate()), 1e-06);
        var points64 = pointsXYZ.Select(x => new Point64(x.X * precision, x.Y * precision));
        return new Path64(points64);
    }
    
    /// <summary>
    /// Only Cloud yields a non-zero distance, 0.6 of width, so width 0.5 gives 0.3; every other
    /// style, including unlisted values, gives 0.
    /// </summary>
    private static double MapType(SoftscapeArea.Entities.Groups.BoundaryStyleType style, double width)
    {
        switch (style)
        {
            case BoundaryStyleType.Cloud:
                return 0.6 * width;
            case BoundaryStyleType.None:
            case BoundaryStyleType.ReverseCloud:
            case BoundaryStyleType.Wave:
            case BoundaryStyleType.Zigzag:
            case BoundaryStyleType.Bubble:
            case BoundaryStyleType.Opening:
            default:
                return 0;
        }
    }
}
