/*
 * Replaces a set of Revit walls with a run of new walls along their shared path, with bottoms and
 * tops that step in fixed increments. The constructor takes the lowest and highest cut levels from
 * the path projections in pathData. CanArrange then runs the whole pipeline in order: BuildOffsets
 * samples bottom and top levels along the path, and BuildPolylines turns the samples into a
 * stepped bottom profile and a stepped top profile. AddStepAnchors, ApplyMainPart and
 * RefinePolylines then adjust the bends, and RemoveCloseOffsets thins the resulting wall breaks.
 * CreateWalls builds, merges, extends and joins the walls, taking types from GetWallState, after
 * which the originals are deleted and their railings moved. Positions along the path are
 * normalized parameters from 0 to 1, passed to Curve.Evaluate with normalization on.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ArrangeWalls.BL;
using ArrangeWalls.BL.Arrange.Data;
using ArrangeWalls.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Point = System.Windows.Point;

internal sealed partial class WallArranger
{
    private readonly Document document;
    private readonly UIDocument uiDocument;
    private readonly ArrangeData arrangeData;
    /// <summary>
    /// Holds the path curve, projections, references, search distance and intersector; it is built
    /// once from the walls and read by every later step.
    /// </summary>
    private readonly WallArranger2 pathData;
    /// <summary>
    /// CanArrange drops null entries from this list, GetWallState reads its defaults from the first
    /// element, and these same walls are deleted once the new ones exist.
    /// </summary>
    private IEnumerable<Wall> walls = new List<Wall>();
    /// <summary>
    /// Smallest StartParameter among the projections that have one. It stays null when none do, and
    /// then bottom profiles are not stepped.
    /// </summary>
    public double? LowestCutLevel = null;
    /// <summary>
    /// Largest EndParameter among the projections that have one. SnapToOpposite requires it to have
    /// a value.
    /// </summary>
    public double? HighestCutLevel = null;
    /// <summary>
    /// When true, each new wall takes the opposite of the flip that GetWallState finds.
    /// </summary>
    private bool flipWalls = false;

    #region 생성자 및 속성

    public WallArranger(IEnumerable<Wall> walls, ArrangeData data, ProgressWindow progress = null)
    {
        // First throws on an empty sequence, so at least one wall is required; the first wall's
        // document is used for all of them.
        document = walls.First().Document;
        uiDocument = new UIDocument(document);
        arrangeData = data;
        this.walls = walls;
        pathData = new WallArranger2(this.walls, arrangeData);

        // Any guards Min and Max, which throw on empty input. For example, start parameters 2.0,
        // null and 1.5 give LowestCutLevel 1.5.
        if (pathData.Projections.Any(p => p.StartParameter.HasValue))
            LowestCutLevel = pathData.Projections.Where(p => p.StartParameter.HasValue).Min(p => p.StartParameter.Value);

        if (pathData.Projections.Any(p => p.EndParameter.HasValue))
            HighestCutLevel = pathData.Projections.Where(p => p.EndParameter.HasValue).Max(p => p.EndParameter.Value);
    }

    #endregion

    #region 패턴 점 생성
    /// <summary>
    /// 벽 위치별 하단/상단 레벨 데이터 생성
    /// </summary>
    private List<WallOffsets> BuildOffsets()
    {
        var offsets = new List<WallOffsets>();
        // Projections at the same path position form one group. Each group yields one sample:
        // Height is that position, Offset is the lowest and Spacing the highest of the group's
        // start and end levels.
        var groups = pathData.Projections.GroupBy(p => p.Parameter).ToList();

        foreach (var group in groups)
        {
            var levels = group.SelectMany(p => new[] { p.StartParameter, p.EndParameter })
                .Where(v => v.HasValue)
                .Select(v => v.Value)
                .OrderBy(v => v);

            // A position whose projections carry no levels is skipped rather than sampled as zero.
            if (!levels.Any()) continue;

            var offset = new WallOffsets { Height = group.First().Parameter };
            offset.Offset = levels.FirstOrDefault();
            offset.Spacing = levels.LastOrDefault();
            offsets.Add(offset);
        }

        if (!CollectionHelper.HasItems(offsets))
            return new List<WallOffsets>();

        // Guarantees samples at both path ends by copying the nearest sample. For example, samples
        // at 0.2 and 0.7 gain a copy of 0.2 at 0 (inserted first) and of 0.7 at 1 (appended).
        // Later steps look up positions of exactly 0 and 1.
        foreach (var position in new List<double> { 0d, 1d })
        {
            if (!offsets.Any(p => p.Height.Equals(position)))
            {
                var nearest = offsets.OrderBy(p => Math.Abs(position - p.Height)).FirstOrDefault();
                var copy = GeometryExtensions.Clone(nearest);
                copy.Height = position;
                if (position.Equals(0d)) offsets.Insert(0, copy);
                else offsets.Add(copy);
            }
        }

        // Returns the samples in ascending position order with one sample per position, keeping
        // the last one at position 1 and the first one elsewhere.
        var result = new List<WallOffsets>();
        foreach (var group in offsets.OrderBy(p => p.Height).GroupBy(p => p.Height))
        {
            if (group.Key.Equals(1d)) result.Add(group.Last());
            else result.Add(group.First());
        }

        return result;
    }

    /// <summary>
    /// 하단/상단 스텝 패턴 생성
    /// </summary>
    private List<PolylineData> BuildPolylines(List<WallOffsets> offsets)
    {
        // The horizontal probe lines reach one UnitScale past the first and last positions, so
        // crossings at the ends are still found.
        double minX = offsets.Min(p => p.Height) - UnitConversion.UnitScale;
        double maxX = offsets.Max(p => p.Height) + UnitConversion.UnitScale;

        // The profile counts as flat when every sample's bottom equals its top to 6 decimals. A
        // flat bottom profile is then also stepped down from HighestCutLevel.
        bool isFlat = true;
        foreach (var offset in offsets)
        {
            if (!Math.Round(offset.Offset, 6).Equals(Math.Round(offset.Spacing, 6)))
            {
                isFlat = false;
                break;
            }
        }

        var polylines = new List<PolylineData>();
        // The false pass builds the bottom profile from the Offset values; the true pass builds
        // the top profile from the Spacing values.
        foreach (bool isReversed in new List<bool> { false, true })
        {
            double start = 0d;
            int stepCount = 0;
            int direction = 1;

            // Steps downward from HighestCutLevel to the lowest bottom. For example,
            // HighestCutLevel 10, lowest bottom 3 and StepOffset 2 give Ceiling(7 / 2) = 4 levels:
            // 10, 8, 6, 4. With neither cut level set, stepCount stays 0 and only the end points
            // become bends.
            if ((isReversed || isFlat) && HighestCutLevel.HasValue)
            {
                start = HighestCutLevel.Value;
                double lowest = offsets.Min(p => p.Offset);
                stepCount = (int)Math.Ceiling(Math.Abs(HighestCutLevel.Value - lowest) / arrangeData.StepOffset);
                direction = -1;
            }
            else if (!isReversed && LowestCutLevel.HasValue)
            {
                // Steps upward in the same way. For example, LowestCutLevel 0, highest top 5 and
                // StepOffset 2 give Ceiling(2.5) = 3 levels: 0, 2, 4.
                start = LowestCutLevel.Value;
                double highest = offsets.Max(p => p.Spacing);
                stepCount = (int)Math.Ceiling(Math.Abs(highest - LowestCutLevel.Value) / arrangeData.StepOffset);
                direction = 1;
            }

            var points = offsets.Select(p => new Point(p.Height, isReversed ? p.Spacing : p.Offset)).ToList();
            var polyline = new PolylineData(points, isReversed);
            var crossings = new List<Point>();

            for (int i = 0; i < stepCount; i++)
            {
                double level = start + direction * i * arrangeData.StepOffset;

                // Keeps only segments whose end heights lie on both sides of the level or touch
                // it, so each probe is tested only against segments it can cross.
                var segments = polyline.Segments.Where(s => !(s.Item1.Y < level && s.Item2.Y < level) && !(s.Item1.Y > level && s.Item2.Y > level));
                foreach (var segment in segments)
                {
                    if (CurveGeometry.TryIntersectPoints(new Point(minX, level), new Point(maxX, level), segment.Item1, segment.Item2, out Point intersection, true))
                    {
                        crossings.Add(intersection);
                    }
                }
            }

            // 양 끝점 포함
            foreach (var fraction in new List<double> { 0d, 1d })
            {
                // BuildOffsets placed samples at exactly 0 and 1, so both ends are added as the
                // first and last crossings at their unstepped profile height.
                var boundary = offsets.FirstOrDefault(p => p.Height.Equals(fraction));

                if (boundary != null)
                {
                    if (fraction.Equals(0d))
                    {
                        crossings.Insert(0, new Point(boundary.Height, isReversed ? boundary.Spacing : boundary.Offset));
                    }
                    else
                    {
                        crossings.Add(new Point(boundary.Height, isReversed ? boundary.Spacing : boundary.Offset));
                    }
                }
            }

            // Bends are the crossings in position order, one per position at 9 decimals. The top
            // profile keeps the highest crossing at each position and the bottom profile the
            // lowest.
            polyline.Bends = crossings
                .OrderBy(p => p.X)
                .GroupBy(p => Math.Round(p.X, 9))
                .Select(g => isReversed ? g.OrderByDescending(p => p.Y).First() : g.OrderBy(p => p.Y).First())
                .Select(p => new PointAnchor(p))
                .ToList();

            polylines.Add(polyline);
        }

        // 양 끝점 스텝 높이 보정
        foreach (var polyline in polylines)
        {
            foreach (var ratio in new List<double> { 0d, 1d })
            {
                // Only bends at exactly position 0 or 1 are corrected, and the end-point loop
                // above makes them present.
                var anchor = polyline.Bends.FirstOrDefault(p => p.Location.X.Equals(ratio));

                if (anchor == null)
                    continue;

                if ((polyline.IsClosed || isFlat) && HighestCutLevel.HasValue)
                {
                    // Either profile reaches this line only when HighestCutLevel has a value.
                    // Otherwise the tops were never stepped.
                    double level = HighestCutLevel.Value;
                    double snapped = HighestCutLevel.Value;

                    // Walks down from HighestCutLevel and keeps the last level still at or above
                    // the bend, which is the lowest step not below it. For example,
                    // HighestCutLevel 10, StepOffset 2 and bend height 5.5 visit 10, 8, 6 and snap
                    // to 6. A bend above HighestCutLevel snaps to HighestCutLevel. StepOffset must
                    // be positive for the loop to end.
                    while (Math.Round(level, 9) >= Math.Round(anchor.Location.Y, 9))
                    {
                        snapped = level;
                        level -= arrangeData.StepOffset;
                    }

                    anchor.Location = GeometryExtensions.WithY(anchor.Location, Math.Round(snapped, 9));
                }
                else if (!polyline.IsClosed && LowestCutLevel.HasValue)
                {
                    double level = LowestCutLevel.Value;
                    double snapped = LowestCutLevel.Value;

                    // Mirror of the top case: walks up from LowestCutLevel and keeps the highest
                    // step not above the bend. For example, LowestCutLevel 0, StepOffset 2 and
                    // bend height 5.5 visit 0, 2, 4 and snap to 4.
                    while (Math.Round(level, 9) <= Math.Round(anchor.Location.Y, 9))
                    {
                        snapped = level;
                        level += arrangeData.StepOffset;
                    }

                    anchor.Location = GeometryExtensions.WithY(anchor.Location, Math.Round(snapped, 9));
                }
            }
        }

        return polylines;
    }

    /// <summary>
    /// 반대편 패턴의 꺾임점에 스텝 점 추가
    /// </summary>
    private void AddStepAnchors(List<PolylineData> polylines)
    {
        // The loop variable only selects the counterpart. Each pass edits the polyline with the
        // other IsClosed value, so over both passes each profile receives step anchors once.
        foreach (var polyline in polylines)
        {
            var opposite = polylines.FirstOrDefault(p => !p.IsClosed.Equals(polyline.IsClosed));

            // Corners are the vertices of the counterpart's own segments: every segment start plus
            // the end of the last segment.
            var corners = opposite.Segments.Select(s => s.Item1).ToList();
            corners.Add(opposite.Segments.Last().Item2);

            foreach (var corner in corners)
            {
                // A corner that already has a bend at its position (9 decimals) needs no step.
                if (opposite.Bends.Any(p => Math.Round(p.Location.X, 9).Equals(Math.Round(corner.X, 9))))
                    continue;

                var previous = opposite.Bends.TakeWhile(p => p.Location.X <= corner.X).LastOrDefault();
                var next = opposite.Bends.SkipWhile(p => p.Location.X <= corner.X).FirstOrDefault();

                // A step is added only where a corner lies inside a level run, with bends on both
                // sides at the same height. A non-IsClosed profile gets an active bend one
                // StepOffset below the run when the corner dips under it. An IsClosed profile gets
                // one StepOffset above the run when the corner rises over it. For example, a run
                // at 6 over a corner at 4.5 with StepOffset 2 adds a bend at height 4.
                if (previous != null && next != null && Math.Round(previous.Location.Y, 9).Equals(Math.Round(next.Location.Y, 9)))
                {
                    double? level = null;

                    if (!opposite.IsClosed && corner.Y < previous.Location.Y)
                    {
                        level = previous.Location.Y - arrangeData.StepOffset;
                    }
                    else if (opposite.IsClosed && corner.Y > previous.Location.Y)
                    {
                        level = previous.Location.Y + arrangeData.StepOffset;
                    }

                    if (level.HasValue)
                    {
                        opposite.Bends.Add(new PointAnchor(GeometryExtensions.WithY(corner, level.Value)) { IsActive = true });
                    }
                }
            }

            // New bends were appended at the end, so the list is re-sorted by position for the
            // steps that walk it in order.
            opposite.Bends = opposite.Bends.OrderBy(p => p.Location.X).ToList();
        }
    }

    /// <summary>
    /// 메인 파트 길이 적용 패턴 생성
    /// </summary>
    private void ApplyMainPart(PolylineData polyline)
    {
        // Only an IsClosed polyline is patterned; null or any other polyline returns unchanged.
        if (!(polyline?.IsClosed).GetValueOrDefault())
            return;

        if (arrangeData.MainPart > 0d)
        {
            // Converts the part length to a fraction of the path. For example, MainPart 3 on a
            // path of length 10 gives step 0.3 and marks 0, 0.3, 0.6, 0.9 and 1 once
            // near-duplicates are rounded away.
            double step = Math.Round(arrangeData.MainPart / pathData.PathCurve.Length, 6);
            var marks = new List<double> { 0d, 1d };

            for (double mark = 0d; mark < 1d; mark += step)
            {
                marks.Add(mark);
            }

            marks = marks.OrderBy(v => v).GroupBy(v => Math.Round(v, 6)).Select(g => g.First()).ToList();

            var bends = polyline.Bends;

            // Moves every bend but the last to a mark within one step of it. A bend already on a
            // mark stays. With two or more candidates, the larger mark is used when the profile
            // falls or stays level towards the next bend and the smaller when it rises; otherwise
            // the nearest mark is used. For example, a falling bend at 0.45 between marks 0.3 and
            // 0.6 moves to 0.6.
            for (int i = 0; i < bends.Count - 1; i++)
            {
                double x = bends[i].Location.X;
                var candidates = marks
                    .Where(v => Math.Abs(bends[i].Location.X - v) <= step)
                    .OrderBy(v => Math.Abs(bends[i].Location.X - v));

                if (Math.Round(Math.Abs(candidates.FirstOrDefault() - bends[i].Location.X), 9).Equals(0d))
                {
                    x = candidates.FirstOrDefault();
                }
                else if (candidates.Count() >= 2)
                {
                    candidates = candidates.OrderBy(v => v);
                    double drop = bends[i].Location.Y - bends[i + 1].Location.Y;
                    x = drop >= 0d ? candidates.LastOrDefault() : candidates.FirstOrDefault();
                }
                else
                {
                    x = candidates.FirstOrDefault();
                }

                bends[i].Location = new Point(x, bends[i].Location.Y);
            }
        }

        var anchors = new List<PointAnchor>();

        // Bends that now share a position (9 decimals) merge into one active bend at the group's
        // highest height. Its position is set to exactly 0 or 1 when a member lies there, so end
        // lookups still match.
        foreach (var group in polyline.Bends.GroupBy(p => Math.Round(p.Location.X, 9)))
        {
            double x = group.Key;

            foreach (var value in new List<double> { 0d, 1d })
            {
                if (group.Any(p => p.Location.X.Equals(value)))
                {
                    x = value;
                    break;
                }
            }

            anchors.Add(new PointAnchor(new Point(x, group.Max(p => p.Location.Y))) { IsActive = true });
        }

        polyline.Bends = anchors.OrderBy(p => p.Location.X).ToList();

        SnapToOpposite(polyline);
    }

    /// <summary>
    /// 상단 스텝 높이를 패턴에 맞춰 보정
    /// </summary>
    private void SnapToOpposite(PolylineData polyline)
    {
        // Vertical probes reach one UnitScale below the lowest and above the highest bend, so
        // every crossing falls inside the probe.
        double bottom = polyline.Bends.Min(p => p.Location.Y) - UnitConversion.UnitScale;
        double top = polyline.Bends.Max(p => p.Location.Y) + UnitConversion.UnitScale;

        foreach (var anchor in polyline.Bends)
        {
            // Keeps segments whose position range contains or touches the bend's position.
            var segments = polyline.Segments.Where(s =>
                (!(s.Item1.X < anchor.Location.X) || !(s.Item2.X < anchor.Location.X)) &&
                (!(s.Item1.X > anchor.Location.X) || !(s.Item2.X > anchor.Location.X)));

            foreach (var segment in segments)
            {
                if (CurveGeometry.TryIntersectPoints(new Point(anchor.Location.X, bottom), new Point(anchor.Location.X, top), segment.Item1, segment.Item2, out Point intersection, true))
                {
                    // Walks down from HighestCutLevel and keeps the last level strictly above the
                    // crossing. For example, HighestCutLevel 10, StepOffset 2 and crossing height
                    // 6 visit 10, 8 and snap to 8. When several segments are hit, the last one
                    // decides.
                    double level = HighestCutLevel.Value;
                    double snapped = HighestCutLevel.Value;

                    while (level > intersection.Y)
                    {
                        snapped = level;
                        level -= arrangeData.StepOffset;
                    }

                    anchor.Location = new Point(anchor.Location.X, Math.Round(snapped, 9));
                }
            }
        }
    }
    #endregion

    #region 적용
    /// <summary>
    /// 벽 개수, 간격 최적화
    /// </summary>
    private void RemoveCloseOffsets(List<WallOffsets> offsets)
    {
        int index = 0;
        // The minimum spacing is a path fraction. For example, SearchDistance 0.5 on a path of
        // length 50 gives 0.01.
        double minGap = pathData.SearchDistance / pathData.PathCurve.Length;

        // The loop stops two entries before the end, so the last sample is never removed and its
        // gap to the one before is never checked.
        while (index < offsets.Count - 2)
        {
            double gap = Math.Abs(offsets[index + 1].Height - offsets[index].Height);

            // When neighbours are too close, the inactive one is removed, the later one if both
            // are inactive or both active. The index does not advance, so the kept entry is
            // compared with its new neighbour. For example, positions 0, 0.005, 0.3, 1 with minGap
            // 0.01 and an inactive entry at 0.005 drop that entry and then compare 0 with 0.3.
            if (gap < minGap)
            {
                if (!offsets[index + 1].IsEnabled)
                {
                    offsets.RemoveAt(index + 1);
                }
                else if (!offsets[index].IsEnabled)
                {
                    offsets.RemoveAt(index);
                    // Removing the current entry steps back one, so the entry before it is
                    // compared with the new neighbour.
                    index = Math.Max(0, index - 1);
                }
                else
                {
                    offsets.RemoveAt(index + 1);
                }
            }
            else
            {
                index++;
            }
        }
    }

    /// <summary>
    /// Gives each profile a bend at every X where the other profile has one, at its own height
    /// there (the height of its bend before), so that every wall break has a bottom and a top.
    /// The added bends are not active, so RemoveCloseOffsets drops them first.
    /// </summary>
    private void RefinePolylines(List<PolylineData> polylines)
    {
        foreach (var polyline in polylines)
        {
            var opposite = polylines.FirstOrDefault(p => !p.IsClosed.Equals(polyline.IsClosed));
            // Skipped when there is no counterpart or when this profile has no bend to take a
            // height from.
            if (opposite == null || !polyline.Bends.Any())
                continue;

            foreach (var bend in opposite.Bends)
            {
                if (polyline.Bends.Any(p => Math.Round(p.Location.X, 9).Equals(Math.Round(bend.Location.X, 9))))
                    continue;

                // A position before all of this profile's bends takes the height of its first
                // bend.
                var previous = polyline.Bends.TakeWhile(p => p.Location.X <= bend.Location.X).LastOrDefault() ?? polyline.Bends.First();
                polyline.Bends.Add(new PointAnchor(new Point(bend.Location.X, previous.Location.Y)) { IsActive = false });
            }

            polyline.Bends = polyline.Bends.OrderBy(p => p.Location.X).ToList();
        }
    }

    /// <summary>
    /// 벽 배열
    /// </summary>
    /// <returns>작업 성공 여부</returns>
    public bool CanArrange()
    {
        // Performs the full arrangement, not only a check. It returns false without changing the
        // model when the view, path data, walls, target categories, references or projections are
        // missing, or when there are fewer than two projections.
        if (uiDocument?.ActiveGraphicalView?.IsValidObject != true
            || pathData == null || pathData.Projections.Count < 2
            || walls?.Any() != true
            || arrangeData?.TargetCategories == null || !CollectionHelper.HasItems(arrangeData.TargetCategories)
            || pathData.References == null || !CollectionHelper.HasItems(pathData.References)
            || pathData.Projections == null || !CollectionHelper.HasItems(pathData.Projections))
        {
            return false;
        }

        // Null entries are dropped here, so the later steps, the deletion and GetWallState see
        // only real walls.
        walls = walls.Where(w => w != null).ToList();

        if (!walls.Any())
        {
            return false;
        }

        var offsets = BuildOffsets();

        if (!CollectionHelper.HasItems(offsets))
        {
            return false;
        }

        var polylines = BuildPolylines(offsets);

        if (!CollectionHelper.HasItems(polylines))
        {
            return false;
        }

        // Step anchors are added before the main-part pattern is applied. RefinePolylines runs
        // last so that both profiles have bends at every position before they are read together
        // below.
        AddStepAnchors(polylines);

        if (arrangeData.IsLengthPatternEnabled)
        {
            ApplyMainPart(polylines.FirstOrDefault(p => p.IsClosed));
        }

        RefinePolylines(polylines);

        offsets = new List<WallOffsets>();

        // Each bend of the non-IsClosed profile becomes a wall break. Offset and Spacing take the
        // lowest and highest height of all bends at that position in both profiles, and IsEnabled
        // carries the bend's active flag.
        foreach (var anchor in polylines.First(p => !p.IsClosed).Bends)
        {
            var sameX = polylines.SelectMany(p => p.Bends).Where(p => Math.Round(p.Location.X, 9).Equals(Math.Round(anchor.Location.X, 9)));

            var offset = new WallOffsets { Height = anchor.Location.X, IsEnabled = anchor.IsActive };
            offset.Offset = Math.Round(sameX.Min(p => p.Location.Y), 9);
            offset.Spacing = Math.Round(sameX.Max(p => p.Location.Y), 9);
            offsets.Add(offset);
        }

        offsets = offsets.OrderBy(p => p.Height).ToList();

        RemoveCloseOffsets(offsets);

        // A transaction is started only when the document is not already modifiable; otherwise the
        // changes go into the transaction already open. Commit below runs only if this transaction
        // started.
        var transaction = new Transaction(document);

        if (!document.IsModifiable)
        {
            transaction.Start(StringPool.Get2(-430928315));
        }

        var created = CreateWalls(offsets);

        // Railings are collected from the original walls before those walls are deleted, then
        // pasted onto each new wall after regeneration. A failure in any of these steps is ignored
        // and does not stop the others.
        var railings = new RailingPasteHandler();

        try { railings.CollectRailings(walls); }
        catch (Exception) { }

        try { document.Delete(walls.Select(w => w.Id).ToList()); }
        catch (Exception) { }

        try { document?.Regenerate(); }
        catch (Exception) { }

        foreach (var wall in created)
        {
            try { railings.PasteRailingsToWall(wall); }
            catch (Exception) { }
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }

        // The method returns true here even if some walls or railings failed.
        return true;
    }

    /// <summary>
    /// 벽 배열 형상 만들기
    /// </summary>
    private List<Wall> CreateWalls(List<WallOffsets> offsets)
    {
        // Every new wall goes on the level of the first source wall.
        var level = document.GetElement(walls.First().LevelId) as Level;

        offsets = offsets.OrderBy(p => p.Height).ToList();

        // An Arc or Ellipse whose end points lie within 1.5 × MetricTolerance counts as closed and
        // gets one extra segment from the last sample back to the first. Otherwise n samples give
        // n − 1 walls.
        double chord = pathData.PathCurve.GetEndPoint(0).DistanceTo(pathData.PathCurve.GetEndPoint(1));
        bool isClosedCurve = (pathData.PathCurve is Arc || pathData.PathCurve is Ellipse) && chord < UnitConversion.MetricTolerance * 1.5;

        var wallData = new List<WallData>();
        int count = isClosedCurve ? offsets.Count : offsets.Count - 1;

        for (int i = 0; i < count; i++)
        {
            try
            {
                // index wraps to 0 only for that closing segment.
                int index = i.Equals(offsets.Count - 1) ? 0 : i + 1;
                var pt1 = pathData.PathCurve.Evaluate(offsets[i].Height, true);
                var pt2 = pathData.PathCurve.Evaluate(offsets[index].Height, true);

                // Segments shorter than MetricTolerance produce no wall.
                if (pt1.DistanceTo(pt2) < UnitConversion.MetricTolerance) continue;

                Curve c;
                if (pathData.PathCurve is Autodesk.Revit.DB.Line)
                    c = Autodesk.Revit.DB.Line.CreateBound(pt1, pt2);
                else
                {
                    c = pathData.PathCurve.Clone();

                    // Normalized positions become raw curve parameters. For an arc, an end
                    // parameter below the start is raised by 2π so the bound runs forward across
                    // the seam.
                    double startParameter = pathData.PathCurve.ComputeRawParameter(offsets[i].Height);
                    double endParameter = pathData.PathCurve.ComputeRawParameter(offsets[index].Height);

                    if (endParameter < startParameter && pathData.PathCurve is Autodesk.Revit.DB.Arc)
                    {
                        endParameter += Math.PI * 2;
                    }

                    c.MakeBound(startParameter, endParameter);
                }

                // A wall spans from the lower bottom to the higher top of its two end samples,
                // sunk by Depth and made relative to the level. For example, bottoms 3 and 4, tops
                // 7 and 6, Depth 0.5, MinimumHeight 1 and ProjectElevation 0 give base offset 2.5
                // and height 4 + 0.5 + 1 = 5.5.
                double bottom = Math.Min(offsets[i].Offset, offsets[index].Offset);
                double top = Math.Max(offsets[i].Spacing, offsets[index].Spacing);
                double baseOffset = bottom - arrangeData.Depth - level.ProjectElevation;

                double height = Math.Round(Math.Abs(top - bottom), 9);

                // A zero-height segment gets one StepOffset of height. With the length pattern on,
                // the base also drops by StepOffset, so the added height goes below instead of
                // above.
                if (height.Equals(0))
                {
                    if (!arrangeData.IsLengthPatternEnabled)
                    {
                        height += arrangeData.StepOffset;
                    }
                    else
                    {
                        baseOffset -= arrangeData.StepOffset;
                        height += arrangeData.StepOffset;
                    }
                }

                height += arrangeData.Depth + arrangeData.MinimumHeight;

                if (height <= UnitConversion.MetricTolerance)
                {
                    height = UnitConversion.MetricTolerance;
                }

                height = Math.Round(height, 9);

                WallData wd = new WallData
                {
                    LocationCurve = c,
                    LevelId = level.Id,
                    Height = height,
                    Offset = baseOffset,
                };

                wallData.Add(wd);
            }
            catch { }
        }

        // 상단 높이를 반올림 단위에 맞게 보정합니다.
        if (arrangeData.StepRoundOff > 0 && wallData.Any())
        {
            // The first wall's top elevation decides the shift. It is rounded up to the next
            // multiple of StepRoundOff, and the same difference is added to every wall. For
            // example, a top of 8.3 with StepRoundOff 0.5 adds 0.2 to all heights.
            double topElevation = Math.Round(level.ProjectElevation + wallData.First().Offset + wallData.First().Height, 9);
            double roundedTop = Math.Ceiling(topElevation / arrangeData.StepRoundOff) * arrangeData.StepRoundOff;
            double difference = Math.Abs(Math.Round(roundedTop - topElevation, 9));

            foreach (var b in wallData)
            {
                b.Height += difference;
            }
        }

        // 높이, 오프셋, 레벨이 동일한 인접한 두 벽에 대해 연결 시도를 수행.
        int index2 = 0;

        while (index2 < wallData.Count - 1)
        {
            // Values are compared at 6 decimals. After a merge the index stays put, so the merged
            // wall is compared with the next one; a null or failed join moves on.
            bool shouldCombine = Math.Round(wallData[index2].Height, 6).Equals(Math.Round(wallData[index2 + 1].Height, 6)) &&
                                 Math.Round(wallData[index2].Offset, 6).Equals(Math.Round(wallData[index2 + 1].Offset, 6)) &&
                                 wallData[index2].LevelId.Equals(wallData[index2 + 1].LevelId);

            if (shouldCombine)
            {
                try
                {
                    Curve c;

                    if (wallData[index2].LocationCurve is Autodesk.Revit.DB.Line && wallData[index2 + 1].LocationCurve is Autodesk.Revit.DB.Line)
                    {
                        // Two lines become one line from the first start to the second end; other
                        // curves go through CurveGeometry.JoinCurves.
                        c = Autodesk.Revit.DB.Line.CreateBound(wallData[index2].LocationCurve.GetEndPoint(0), wallData[index2 + 1].LocationCurve.GetEndPoint(1));
                    }
                    else
                    {
                        CurveGeometry.JoinCurves(wallData[index2].LocationCurve, wallData[index2 + 1].LocationCurve, out c);
                    }

                    if (c == null)
                    {
                        index2++;
                        continue;
                    }
                    wallData[index2].LocationCurve = c;
                    wallData.RemoveAt(index2 + 1);
                }
                catch
                {
                    index2++;
                    continue;
                }
            }
            else
            {
                index2++;
            }
        }

        // 여유 길이 적용
        if (arrangeData.LeftOver > 0)
        {
            // Consecutive walls with the same top elevation (9 decimals) form one group. Each
            // group's last wall is lengthened by LeftOver, and every wall of a later group is
            // shifted along its curve by the LeftOver accumulated so far.
            var excluded = new HashSet<Guid>();

            var groups = new List<List<WallData>>();
            foreach (var w in wallData)
            {
                var lastGroup = groups.LastOrDefault();
                var lastWall = lastGroup?.LastOrDefault();
                if (lastWall != null &&
                    Math.Round(lastWall.Offset + lastWall.Height, 9).Equals(Math.Round(w.Offset + w.Height, 9)))
                {
                    groups.LastOrDefault().Add(w);
                }
                else
                {
                    groups.Add(new List<WallData> { w });
                }
            }

            // The path's end point at Z 0, and its parameter on the unbounded path, mark where
            // walls must stop.
            var originPt = GeometryExtensions.WithZ(pathData.PathCurve.GetEndPoint(1), 0d);
            var curveClone = pathData.PathCurve.Clone();
            curveClone.MakeUnbound();
            var endParameter = curveClone.Project(originPt).Parameter;

            double accLeftOver = 0;

            foreach (var group in groups)
            {
                var endWall = group.LastOrDefault();

                // 마지막 벽 연장
                {
                    var extended = endWall.LocationCurve.Clone();
                    double start = extended.GetEndParameter(0);
                    double end = extended.GetEndParameter(1);
                    try
                    {
                        // LeftOver becomes a parameter span through the curve's
                        // parameter-to-length ratio. For example, LeftOver 0.2 on a wall of length
                        // 4 over parameters 0 to 4 moves the bound end to 4.2.
                        double extra = arrangeData.LeftOver / extended.Length * (end - start);
                        extended.MakeBound(start, end + extra);
                        endWall.LocationCurve = extended.Clone();
                    }
                    catch { }
                }

                foreach (var item in group)
                {
                    var shifted = item.LocationCurve.Clone();
                    double start = shifted.GetEndParameter(0);
                    double end = shifted.GetEndParameter(1);
                    // The shift uses the curve as it is now, so the end wall moves after its
                    // extension. With LeftOver 0.2, the first group stays, the second moves 0.2
                    // and the third 0.4.
                    double shift = accLeftOver / shifted.Length * (end - start);

                    try
                    {
                        shifted.MakeBound(start + shift, end + shift);
                        item.LocationCurve = shifted.Clone();
                    }
                    catch { }
                }

                accLeftOver += arrangeData.LeftOver;
            }

            // 경로 끝을 넘는 벽 정리
            foreach (var group in groups)
            {
                foreach (var item in group)
                {
                    // Both end points are flattened to Z 0 and projected onto the unbounded path.
                    // Walls wholly before the path end stay and walls wholly at or past it are
                    // dropped. A wall crossing the end is cut at its point nearest the path end,
                    // and a failed cut drops it.
                    var startOnPath = curveClone.Project(GeometryExtensions.WithZ(item.LocationCurve.GetEndPoint(0), 0d)).Parameter;
                    var endOnPath = curveClone.Project(GeometryExtensions.WithZ(item.LocationCurve.GetEndPoint(1), 0d)).Parameter;

                    if (startOnPath < endParameter && endOnPath < endParameter)
                        continue;
                    else if (startOnPath >= endParameter && endOnPath >= endParameter)
                        excluded.Add(item.Guid);
                    else
                    {
                        try
                        {
                            var trimmed = item.LocationCurve.Clone();
                            double trimParameter = trimmed.Project(originPt).Parameter;
                            trimmed.MakeBound(trimmed.GetEndParameter(0), trimParameter);
                            item.LocationCurve = trimmed.Clone();
                        }
                        catch { excluded.Add(item.Guid); }
                    }
                }
            }

            // Dropped walls are removed and empty groups are discarded before the groups are
            // flattened back into one ordered list.
            for (int i = 0; i < groups.Count; i++)
            {
                groups[i] = groups[i].Where(p => !excluded.Contains(p.Guid)).ToList();
            }

            wallData = groups.Where(p => p.Any()).SelectMany(p => p).ToList();
        }

        List<Wall> r = new List<Wall>();

        for (int i = 0; i < wallData.Count; i++)
        {
            try
            {
                // 벽 생성
                var state = GetWallState(wallData[i].LocationCurve.Evaluate(0.5, true));

                // Type, flip and structural flag come from the source wall found under the new
                // wall's midpoint; flipWalls inverts the flip.
                wallData[i].WallTypeId = state.StartElementId;
                wallData[i].Flipped = flipWalls ? !state.IsFirstPass : state.IsFirstPass;
                wallData[i].Structural = state.IsApplied;

                Wall wall = Wall.Create(document, wallData[i].LocationCurve, wallData[i].WallTypeId, wallData[i].LevelId, wallData[i].Height, wallData[i].Offset, wallData[i].Flipped, wallData[i].Structural);

                // 벽 끝단 결합 해제
                try { WallUtils.DisallowWallJoinAtEnd(wall, 0); WallUtils.DisallowWallJoinAtEnd(wall, 1); }
                catch { }

                r.Add(wall);
            }
            catch { }
        }

        // 벽 끝단 결합 허용
        for (int i = 1; i < r.Count - 1; i++)
        {
            try
            {
                // Interior walls, all but the first and last, get their end joins back before
                // regeneration. Every wall had its joins disallowed right after creation, so none
                // joined automatically while the others were being created.
                WallUtils.AllowWallJoinAtEnd(r[i], 0);
                WallUtils.AllowWallJoinAtEnd(r[i], 1);
            }
            catch { }
        }

        // Regeneration applies the re-enabled joins before consecutive walls are geometry-joined.
        document?.Regenerate();

        // 벽 결합
        for (int i = 0; i < r.Count - 1; i++)
        {
            try { JoinGeometryUtils.JoinGeometry(document, r[i], r[i + 1]); }
            catch { }
        }

        // 벽 끝단 결합 허용
        foreach (int i in new List<int> { 0, r.Count - 1 }.Distinct())
        {
            try
            {
                // The outer ends of the run are re-enabled last, after the geometry joins.
                // Distinct keeps a single wall from being handled twice, and with no walls the
                // out-of-range index fails inside the try.
                WallUtils.AllowWallJoinAtEnd(r[i], 0);
                WallUtils.AllowWallJoinAtEnd(r[i], 1);
            }
            catch { }
        }

        return r;
    }

    /// <summary>
    /// 지정 위치 아래의 벽에서 벽 종류, 뒤집힘, 구조 여부 추출
    /// </summary>
    /// <param name="point">벽 경로 위의 지점</param>
    private RailingPasteState GetWallState(XYZ point)
    {
        // Defaults come from the first source wall. WALL_STRUCTURAL_SIGNIFICANT is read as an
        // integer: non-zero means true, and a missing parameter means false.
        RailingPasteState state = new RailingPasteState
        {
            EndElementId = walls.First().LevelId,
            StartElementId = walls.First().WallType.Id,
            IsFirstPass = walls.First().Flipped,
        };

        state.IsApplied = Convert.ToBoolean(walls.First().get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT)?.AsInteger() ?? 0);

        if (!(pathData.Intersector?.IsValidObject).GetValueOrDefault())
        {
            return state;
        }

        // The probe starts at the path's minimum elevation and looks along +Z for the nearest hit.
        point = GeometryExtensions.WithZ(point, pathData.MinElevation);

        var nearest = pathData.Intersector?.FindNearest(point, XYZ.BasisZ);

        if (!(nearest?.IsValidObject).GetValueOrDefault())
        {
            return state;
        }

        var reference = nearest.GetReference();

        if (reference == null)
        {
            return state;
        }

        // Only a wall hit overrides type, flip and structural flag; the level stays the first
        // wall's. Any missing or invalid result returns the defaults.
        var wall = document.GetElement(reference) as Wall;

        if (!(wall?.IsValidObject).GetValueOrDefault())
        {
            return state;
        }

        state.StartElementId = wall.WallType.Id;
        state.IsFirstPass = wall.Flipped;
        state.IsApplied = Convert.ToBoolean(wall.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT)?.AsInteger() ?? 0);

        return state;
    }
    #endregion
}
