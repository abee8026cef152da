/*
 * Builds two matched point lists along joined walls: B from the lowest and C from the highest
 * surface hits or projected base and top points. It also derives offset endpoint pairs from those
 * lists. ComputeWallJoinPoints works from a chain segment and its solids. ComputeJoinGeometry and
 * ComputeJoinGeometryWithWalls work from a WallGeometry; the latter takes wall/curve pairs like
 * those GetWallCurvePairs returns in connection order, thins samples with RemoveCloseFlaggedPoints
 * and finishes with InsertProjectedPoints. ComputeOffsetEndpoints then pushes each B and C point
 * to both sides of its wall curve. Exceptions in projection steps are swallowed, so a failing
 * point is simply skipped.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 点関係
/// </summary>
internal sealed class WallJoiner
{
    /// <summary>
    /// Distance within which a point counts as lying on a curve or face; SimplifyPoints also uses
    /// it to merge points.
    /// </summary>
    private const double PointTolerance = 0.0032808398950131233;
    /// <summary>
    /// Five times PointTolerance; used to thin points that are close but not coincident, in
    /// RemoveNearbyPoints and RemoveCloseFlaggedPoints.
    /// </summary>
    private const double MergeTolerance = 0.016404199475065617;

    /// <summary>
    /// Solidリストの側面ポイントの取得
    /// </summary>
    /// <param name="a"></param>
    /// <param name="solids"></param>
    /// <returns></returns>
    public static (List<XYZ> wparamXB, List<XYZ> wparamXC) ComputeWallJoinPoints(ChainSegment a, List<Solid> solids)
    {
        // The height returned for these solids becomes the start Z of every downward ray cast
        // below.
        double clearance = GeometryUtils.GetFacesHeightBound(solids, true);
        Curve baseCurve = a.LoopOffsets.BaseCurve;

        // Item1 of the result is passed on as the reference for edge intersection, and Item2 is
        // the face set used for splitting and ray casting.
        var outPlane = GeometryUtils.ClassifySolidFaces(baseCurve, solids);

        //裏表面取得
        var b = GeometryUtils.SplitFacesBySide(outPlane.Item2, outPlane.Item1);

        // Both lists are built against the same reference and base curve, so B holds the points of
        // one side group and C those of the other.
        List<XYZ> wparamXB = GeometryUtils.GetEdgeIntersectionPoints(b.Item1, outPlane.Item1, baseCurve);
        List<XYZ> wparamXC = GeometryUtils.GetEdgeIntersectionPoints(b.Item2, outPlane.Item1, baseCurve);

        // Node points are deduplicated after rounding to 9 digits and then lifted to the ray start
        // height, giving one ray per plan position.
        List<XYZ> topPoints = RevitExtensions.DistinctRoundedEnumerable(a.Nodes.SelectMany(t => t.Points), 9)
            .Select(t => RevitExtensions.WithZ(t, clearance)).ToList();

        foreach (XYZ topPoint in topPoints)
        {
            // A ray straight down from the lifted point; only the hit points are kept, not the
            // other hit data.
            List<XYZ> hits = [.. GeometryUtils.IntersectFacesWithLine(outPlane.Item2, topPoint, XYZ.BasisZ.Negate()).Select(t => t.Item1)];
            if (!CollectionUtil.HasItems(hits))
            {
                continue;
            }

            // Hits at the same Z (6 digits) collapse to one, and sorting ascending makes First the
            // lowest and Last the highest hit.
            hits = [.. hits.GroupBy(t => Math.Round(t.Z, 6)).Select(t => t.First()).OrderBy(t => t.Z)];
            // A single hit cannot give both a B and a C point, so only rays with two or more
            // distinct hits are used.
            if (hits.Count > 1)
            {
                bool onB = wparamXB.Any(t => t.IsAlmostEqualTo(hits.First()));
                bool onC = wparamXC.Any(t => t.IsAlmostEqualTo(hits.Last()));
                // The pair is added only when neither end is already present; if either matches an
                // existing point, nothing is inserted.
                if (!onB && !onC)
                {
                    // The parameter of the lowest hit, flattened to Z 0, is used to place the
                    // point in both lists, so B and C receive their new points at matching
                    // positions along the curve.
                    double parameter = baseCurve.Project(RevitExtensions.WithZ(hits.First(), 0d)).Parameter;

                    List<(double, XYZ)> paramsB = [.. wparamXB.Select(t => (baseCurve.Project(RevitExtensions.WithZ(t, 0d)).Parameter, t))];
                    // The insertion index defaults to the list length when the new parameter is
                    // past every existing point. In that case the point goes to the end of the list.
                    int index = paramsB.Count;
                    // Finds the first existing point whose parameter is not below the new one; for
                    // parameters [1, 3, 5] and a new value of 4 the index is 2, so the point goes
                    // before the one at 5.
                    for (int i = 0; i < paramsB.Count; i++)
                    {
                        if (parameter <= paramsB[i].Item1)
                        {
                            index = i;
                            break;
                        }
                    }
                    wparamXB.Insert(index, hits.First());

                    // The C list is searched with the same parameter, but the highest hit is what
                    // gets inserted.
                    List<(double, XYZ)> paramsC = [.. wparamXC.Select(t => (baseCurve.Project(RevitExtensions.WithZ(t, 0d)).Parameter, t))];
                    index = paramsC.Count;
                    for (int i = 0; i < paramsC.Count; i++)
                    {
                        if (parameter <= paramsC[i].Item1)
                        {
                            index = i;
                            break;
                        }
                    }
                    wparamXC.Insert(index, hits.Last());
                }
            }
        }

        // Merges points within PointTolerance after all insertions.
        wparamXB = GeometryHelper2.SimplifyPoints(wparamXB, PointTolerance);
        wparamXC = GeometryHelper2.SimplifyPoints(wparamXC, PointTolerance);
        return (wparamXB, wparamXC);
    }

    /// <summary>
    /// 配置壁の側面ポイントの取得
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public static (List<XYZ> wparamXB, List<XYZ> wparamXC) ComputeJoinGeometry(WallGeometry a)
    {
        List<XYZ> basePoints = RevitExtensions.CloneXyzList(a.BasePoints);
        List<XYZ> topPoints = RevitExtensions.CloneXyzList(a.TopPoints);

        // Location curves are flattened to Z 0, so all later parameters are measured in plan.
        List<Curve> curves = [.. a.Walls.Select(t => (t.Location as LocationCurve).Curve).Select(t => RevitExtensions.FlattenToZero(t))];
        // The cast to Line requires the first wall's location curve to be straight; the unbound
        // line through its start gives one common axis for every parameter below.
        Line baseLine = Line.CreateUnbound(curves.First().GetEndPoint(0), (curves.First() as Line).Direction);

        //3DPoint取得
        List<Solid> solids = [.. a.Walls.SelectMany(t => RevitExtensions.GetElementSolids(t))];
        List<XYZ> allpoints = [.. GeometryUtils.GetSolidsTopVertices(solids).Select(t => RevitExtensions.CloneXYZ(t))];

        //重なりなしの一直線
        List<double> distinctPoints = [.. allpoints.Select(t => baseLine.Project(t).Parameter).Distinct().OrderBy(t => t)];

        double margin = 0.001;

        // Widens the span by the margin at each end so points exactly at the ends still project
        // onto the bounded curve; a span of 0 to 10 becomes -0.001 to 10.001.
        distinctPoints = [distinctPoints.First() - margin, distinctPoints.Last() + margin];
        Curve W1 = ((Curve)baseLine).Clone();
        try
        {
            // If bounding fails the exception is swallowed and W1 stays unbound, so projection
            // then works along the whole axis.
            W1.MakeBound(distinctPoints.First(), distinctPoints.Last());
        }
        catch { }

        // Base points within PointTolerance of the axis in plan are moved onto it and keep their
        // own Z; points farther away are dropped.
        List<XYZ> a1 = [];
        foreach (var t in basePoints)
        {
            IntersectionResult result = W1.Project(RevitExtensions.WithZ(t, 0d));
            if (result != null)
            {
                if (result.Distance <= PointTolerance)
                {
                    XYZ w1 = RevitExtensions.WithZ(result.XYZPoint, t.Z);
                    a1.Add(w1);
                }
            }
        }
        // Top points are filtered and snapped in the same way.
        List<XYZ> a2 = [];
        foreach (var t in topPoints)
        {
            IntersectionResult result = W1.Project(RevitExtensions.WithZ(t, 0d));
            if (result != null)
            {
                if (result.Distance <= PointTolerance)
                {
                    XYZ w1 = RevitExtensions.WithZ(result.XYZPoint, t.Z);
                    a2.Add(w1);
                }
            }
        }

        //端部で重なる点を1つにする
        List<XYZ> keta0 = [.. a1.Where(t => baseLine.Project(t).Parameter == a1.Min(s => baseLine.Project(s).Parameter))];
        // Exact equality of parameters is required; only when exactly two points share the lowest
        // parameter is one dropped, while three or more are all kept.
        int kk = keta0.Count;
        if (kk.Equals(2))
        {
            a1.Remove(keta0.First());
        }

        // At the highest parameter the later of two coincident points is dropped instead of the
        // first.
        keta0 = [.. a1.Where(t => baseLine.Project(t).Parameter == a1.Max(s => baseLine.Project(s).Parameter))];
        kk = keta0.Count;
        if (kk.Equals(2))
        {
            a1.Remove(keta0.Last());
        }

        keta0 = [.. a2.Where(t => baseLine.Project(t).Parameter == a2.Min(s => baseLine.Project(s).Parameter))];
        kk = keta0.Count;
        if (kk.Equals(2))
        {
            a2.Remove(keta0.First());
        }

        keta0 = [.. a2.Where(t => baseLine.Project(t).Parameter == a2.Max(s => baseLine.Project(s).Parameter))];
        kk = keta0.Count;
        if (kk.Equals(2))
        {
            a2.Remove(keta0.Last());
        }

        // Points closer than MergeTolerance are thinned before grouping.
        a1 = GeometryHelper2.RemoveNearbyPoints(a1, MergeTolerance);
        a2 = GeometryHelper2.RemoveNearbyPoints(a2, MergeTolerance);

        // Groups points by plan position rounded to 3 digits and keeps the lowest Z of each group,
        // so each base position gives one point.
        a1 = [.. a1.GroupBy(t => new Triple<double, double, double>(Math.Round(t.X, 3), Math.Round(t.Y, 3), 0d))
            .Select(t => t.OrderBy(s => s.Z)).Select(t => t.First())];

        // For top points the highest Z of each group is kept instead.
        a2 = [.. a2.GroupBy(t => new Triple<double, double, double>(Math.Round(t.X, 3), Math.Round(t.Y, 3), 0d))
            .Select(t => t.OrderBy(s => s.Z)).Select(t => t.Last())];

        return (a1, a2);
    }

    /// <summary>
    /// ツギハギWallParamのポイント獲得
    /// </summary>
    /// <param name="a"></param>
    /// <param name="walls"></param>
    /// <returns></returns>
    public static (List<XYZ> wparamXB, List<XYZ> wparamXC) ComputeJoinGeometryWithWalls(WallGeometry a, List<(Wall, Curve)> walls)
    {
        List<XYZ> basePoints = RevitExtensions.CloneXyzList(a.BasePoints);
        List<XYZ> topPoints = RevitExtensions.CloneXyzList(a.TopPoints);

        // Base and top points flattened to Z 0 and merged within PointTolerance form the plan
        // positions to snap onto each wall curve.
        List<XYZ> allPoints = [];
        allPoints.AddRange(basePoints.Select(t => RevitExtensions.WithZ(t, 0d)).ToList());
        allPoints.AddRange(topPoints.Select(t => RevitExtensions.WithZ(t, 0d)).ToList());
        allPoints = GeometryHelper2.SimplifyPoints(allPoints, PointTolerance);

        List<XYZ> wparamXB = [];
        List<XYZ> wparamXC = [];
        List<XYZ> samples = [];

        foreach (var wallCurve in walls)
        {
            List<(bool, XYZ)> projected = [];
            foreach (XYZ point in allPoints)
            {
                try
                {
                    // A projection that throws is skipped, leaving that point out for this curve.
                    IntersectionResult result = wallCurve.Item2.Project(point);
                    if (result != null)
                    {
                        if (result.Distance <= PointTolerance)
                        {
                            // Snapped points are flagged true so they survive the thinning below.
                            projected.Add((true, result.XYZPoint));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Samples the curve with the 0.5 argument; among these samples only the first and last
            // are flagged, marking the curve's ends.
            List<XYZ> divided = [.. GeometryUtils.SampleCurve(wallCurve.Item2, 0.5)];
            List<(bool, XYZ)> flagged = [];
            foreach (XYZ point in divided)
            {
                // IndexOf finds the first equal point, so a sample repeated in the list is flagged
                // by its first position.
                int index = divided.IndexOf(point);
                bool isEnd = index.Equals(0) || index.Equals(divided.Count - 1);
                flagged.Add((isEnd, point));
            }

            flagged.AddRange(projected);
            // Sorting by parameter along the curve puts snapped points and samples in one running
            // order, which the adjacent-pair thinning needs.
            flagged = [.. flagged.OrderBy(t => wallCurve.Item2.Project(t.Item2).Parameter)];
            // Close neighbours are thinned, keeping flagged points over plain samples.
            flagged = RemoveCloseFlaggedPoints(flagged, MergeTolerance);
            samples.AddRange(flagged.Select(t => t.Item2));
        }

        samples = GeometryHelper2.SimplifyPoints(samples, PointTolerance);
        // Samples are merged across walls and lifted to the height bound of the opening solids,
        // the start Z for the downward rays.
        double height = GeometryUtils.GetFacesHeightBound(a.OpeningSolids, true);
        samples = [.. samples.Select(t => RevitExtensions.WithZ(t, height))];

        foreach (XYZ sample in samples)
        {
            List<XYZ> hits = [.. GeometryUtils.IntersectFacesWithLine(a.OpeningSolids, sample, XYZ.BasisZ.Negate()).Select(t => t.Item1)];
            if (!CollectionUtil.HasItems(hits))
            {
                continue;
            }

            // Same Z collapse as in ComputeWallJoinPoints: hits are ascending and unique by Z to 6
            // digits.
            hits = [.. hits.GroupBy(t => Math.Round(t.Z, 6)).Select(t => t.First()).OrderBy(t => t.Z)];

            //重複点を削除し点を正規化
            switch (hits.Count)
            {
                // Two hits: the lowest goes to B and the highest to C.
                case 2:
                    {
                        wparamXB.Add(hits.First());
                        wparamXC.Add(hits.Last());
                        break;
                    }
                //T型
                case 3:
                    {
                        // Each hit is paired with the first base point lying within PointTolerance
                        // of it in 3D; hits with no such base point are left out.
                        List<(XYZ, XYZ)> basePairs = []; //B側のポイントをペアにする
                        foreach (XYZ hit in hits)
                        {
                            foreach (XYZ basePoint in a.BasePoints)
                            {
                                double distance = basePoint.DistanceTo(hit);
                                if (distance <= PointTolerance)
                                {
                                    basePairs.Add((hit, basePoint));
                                    break;
                                }
                            }
                        }

                        List<(XYZ, XYZ)> topPairs = []; //C側のポイントをペアにする
                        foreach (XYZ hit in hits)
                        {
                            foreach (XYZ topPoint in a.TopPoints)
                            {
                                double distance = topPoint.DistanceTo(hit);
                                if (distance <= PointTolerance)
                                {
                                    topPairs.Add((hit, topPoint));
                                    break;
                                }
                            }
                        }

                        // Ordering by index in the original point lists gives the pairs the order
                        // of BasePoints and TopPoints rather than the order of Z.
                        basePairs = [.. basePairs.OrderBy(t => a.BasePoints.IndexOf(t.Item2))];
                        topPairs = [.. topPairs.OrderBy(t => a.TopPoints.IndexOf(t.Item2))];

                        // Two base matches and one top match: the top hit is added twice so that C
                        // grows by two, as B does.
                        if (basePairs.Count.Equals(2) && topPairs.Count.Equals(1))
                        {
                            wparamXC.Add(topPairs.First().Item1);
                            wparamXC.Add(topPairs.First().Item1);
                            wparamXB.AddRange(basePairs.Select(t => t.Item1).ToList());
                        }
                        else if (basePairs.Count.Equals(1) && topPairs.Count.Equals(2))
                        {
                            wparamXB.Add(basePairs.First().Item1);
                            wparamXB.Add(basePairs.First().Item1);
                            wparamXC.AddRange(topPairs.Select(t => t.Item1).ToList());
                        }
                        break;
                    }
                //L型、コの字、Copy
                case 4:
                    {
                        List<(XYZ, XYZ)> basePairs = []; //B側のポイントをペアにする
                        foreach (XYZ hit in hits)
                        {
                            foreach (XYZ basePoint in a.BasePoints)
                            {
                                double distance = basePoint.DistanceTo(hit);
                                if (distance <= PointTolerance)
                                {
                                    basePairs.Add((hit, basePoint));
                                    break;
                                }
                            }
                        }

                        List<(XYZ, XYZ)> topPairs = []; //C側のポイントをペアにする
                        foreach (XYZ hit in hits)
                        {
                            foreach (XYZ topPoint in a.TopPoints)
                            {
                                double distance = topPoint.DistanceTo(hit);
                                if (distance <= PointTolerance)
                                {
                                    topPairs.Add((hit, topPoint));
                                    break;
                                }
                            }
                        }

                        basePairs = [.. basePairs.OrderBy(t => a.BasePoints.IndexOf(t.Item2))];
                        topPairs = [.. topPairs.OrderBy(t => a.TopPoints.IndexOf(t.Item2))];

                        // Four hits: every matched hit is added, so B and C can grow by different
                        // counts here.
                        wparamXB.AddRange(basePairs.Select(t => t.Item1).ToList());
                        wparamXC.AddRange(topPairs.Select(t => t.Item1).ToList());
                        break;
                    }
                // One hit, or five or more: lowest to B and highest to C; with a single hit both
                // lists get the same point.
                default:
                    {
                        wparamXB.Add(hits.First());
                        wparamXC.Add(hits.Last());
                        break;
                    }
            }
        }

        // Exact Z equality; when exactly two B points share the highest Z, the first one is
        // removed.
        List<XYZ> cbw = [.. wparamXB.Where(t => wparamXB.Max(s => s.Z).Equals(t.Z))];
        int ka = cbw.Count;
        if (ka.Equals(2))
        {
            wparamXB.Remove(cbw.First());
        }
        List<XYZ> cbx = [.. wparamXB.Where(t => wparamXB.Max(s => s.Z).Equals(t.Z))];
        ka = cbx.Count;
        if (ka.Equals(2))
        {
            wparamXB.Remove(cbx.Last());
        }

        // The C list gets the same treatment at its highest Z.
        List<XYZ> cgh = [.. wparamXC.Where(t => wparamXC.Max(s => s.Z).Equals(t.Z))];
        ka = cgh.Count;
        if (ka.Equals(2))
        {
            wparamXC.Remove(cgh.First());
        }
        List<XYZ> cgh2 = [.. wparamXC.Where(t => wparamXC.Max(s => s.Z).Equals(t.Z))];
        ka = cgh2.Count;
        if (ka.Equals(2))
        {
            wparamXC.Remove(cgh2.Last());
        }

        // Works on both lists in place before they are returned.
        InsertProjectedPoints(wparamXB, wparamXC, walls);

        return (wparamXB, wparamXC);
    }

    /// <summary>
    /// 近接する点の削除(フラグ付きの点を優先して残す)
    /// </summary>
    /// <param name="points"></param>
    /// <param name="tolerance"></param>
    /// <returns></returns>
    public static List<(bool, XYZ)> RemoveCloseFlaggedPoints(List<(bool, XYZ)> points, double tolerance)
    {
        // The input list itself is thinned in place and returned, so the caller's list changes as
        // well.
        List<(bool, XYZ)> b;
        // An empty or null-free empty input gives a new empty list.
        if (!CollectionUtil.HasItems(points)) //リスト空
        {
            b = [];
        }
        else if (points.Count.Equals(1)) //リストコンテナが1のみ
        {
            b = points;
        }
        else//リストコンテナが1以外
        {
            try
            {
                // Compares each point with its predecessor; after a removal the index stays, so
                // the next neighbour is compared against the point that was kept.
                int i = 1;
                while (i < points.Count)
                {
                    double kk = points[i].Item2.DistanceTo(points[i - 1].Item2);
                    if (kk < tolerance)
                    {
                        // A flagged point beats an unflagged one; when both are flagged the
                        // earlier one is removed, and when neither is flagged the later one is
                        // removed. For example, with unflagged p0, flagged p0+0.01 and unflagged
                        // p0+0.5 at the merge tolerance, p0 is removed and the other two stay.
                        if (points[i].Item1 && !points[i - 1].Item1)
                        {
                            points.RemoveAt(i - 1);
                        }
                        else if (!points[i].Item1 && points[i - 1].Item1)
                        {
                            points.RemoveAt(i);
                        }
                        else if (points[i].Item1 && points[i - 1].Item1)
                        {
                            points.RemoveAt(i - 1);
                        }
                        else
                        {
                            points.RemoveAt(i);
                        }
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            catch (Exception)
            {
            }

            // If an exception stops the loop, the partly thinned list is returned.
            b = points;
        }
        return b;
    }

    /// <summary>
    /// 壁の端点と同じ高さの点が1つだけなら複製して挿入
    /// </summary>
    /// <param name="wparamXB"></param>
    /// <param name="wparamXC"></param>
    /// <param name="walls"></param>
    public static void InsertProjectedPoints(List<XYZ> wparamXB, List<XYZ> wparamXC, List<(Wall, Curve)> walls)
    {
        // With one wall or none there are no joints, so the lists are left as they are.
        if (walls.Count > 1)
        {
            List<XYZ> awj = [];

            for (int i = 0; i < walls.Count; i++)
            {
                // The first wall drops its start and the last drops its end, so only ends at
                // joints remain; for walls A, B and C that is A's end, both ends of B and C's
                // start.
                List<XYZ> ki = [walls[i].Item2.GetEndPoint(0), walls[i].Item2.GetEndPoint(1)];

                try
                {
                    if (i.Equals(0))
                        ki.RemoveAt(0);
                }
                catch
                {
                }

                try
                {
                    if (i.Equals(walls.Count - 1))
                        ki.RemoveAt(1);
                }
                catch
                {
                }

                awj.AddRange(ki);
            }

            // Coincident joint ends, such as A's end and B's start, merge into one point.
            awj = GeometryHelper2.SimplifyPoints(awj, PointTolerance);

            //同じ高さのポイント抽出
            foreach (XYZ t in awj)
            {
                // Points are matched by Z rounded to 3 digits, not by plan position.
                List<XYZ> wa = [.. wparamXB.Where(q => Math.Round(q.Z, 3).Equals(Math.Round(t.Z, 3)))];
                List<XYZ> wc = [.. wparamXC.Where(q => Math.Round(q.Z, 3).Equals(Math.Round(t.Z, 3)))];

                // When exactly one B point has the joint's height, it is inserted again at its own
                // index so that it appears twice in a row; zero or several matches change nothing.
                if (wa.Count.Equals(1))
                {
                    int ra = wparamXB.IndexOf(wa.First());
                    wparamXB.Insert(ra, wa.First());
                }

                if (wc.Count.Equals(1))
                {
                    int rc = wparamXC.IndexOf(wc.First());
                    wparamXC.Insert(rc, wc.First());
                }
            }
        }
    }

    /// <summary>
    /// 壁と位置曲線の組を接続順に取得
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public static List<(Wall, Curve)> GetWallCurvePairs(WallGeometry a)
    {
        List<(Wall, Curve)> b;
        // Curves are flattened and ordered by their connections; the walls are then matched back
        // to that order.
        List<Curve> c = [.. GeometryHelper2.OrderCurvesByConnection([.. a.Walls.Select(t => (t.Location as LocationCurve).Curve).Select(t => RevitExtensions.FlattenToZero(t))])];
        List<(Wall, Curve)> k = [];
        foreach (Curve d in c)
        {
            foreach (Wall wall in a.Walls)
            {
                Curve w = RevitExtensions.FlattenToZero((wall.Location as LocationCurve).Curve);
                // A wall matches when the midpoint of its flattened curve, by normalized parameter
                // 0.5, equals that of the ordered curve; the first matching wall wins, and a curve
                // with no match is left out.
                bool w2 = d.Evaluate(0.5, true).IsAlmostEqualTo(w.Evaluate(0.5, true));
                if (w2)
                {
                    k.Add((wall, d));
                    break;
                }
            }
        }

        b = [];
        b = k;
        return b;
    }

    /// <summary>
    /// wallparamの側面ポイントの取得
    /// </summary>
    /// <param name="a"></param>
    /// <param name="pointsB"></param>
    /// <param name="pointsC"></param>
    /// <param name="walls"></param>
    /// <returns></returns>
    public static (List<XYZ> outerB, List<XYZ> innerB, List<XYZ> outerC, List<XYZ> innerC) ComputeOffsetEndpoints(WallGeometry a, List<XYZ> pointsB, List<XYZ> pointsC, List<(Wall, Curve)> walls)
    {
        // Only planar exterior side faces are used, because GetFaceDirection needs a PlanarFace.
        List<WallFaceData> faces = [.. walls.SelectMany(t => GeometryUtils.GetSideFaces(t.Item1, ShellLayerType.Exterior)).Where(t => t.Face is PlanarFace)];

        double margin = 0.1;
        // The offset is half of the widest wall plus the margin; a widest width of 0.5 gives 0.6,
        // so each side point lies 0.3 from the snapped point.
        double shotenB = a.Walls.Max(t => t.Width) + margin;

        List<XYZ> outerB = [];
        List<XYZ> innerB = [];
        List<XYZ> outerC = [];
        List<XYZ> innerC = [];

        foreach (XYZ t in pointsB)
        {
            XYZ point = t;

            // Every wall curve within PointTolerance of the point contributes a pair, so a point
            // at a joint of two walls yields two pairs.
            foreach (var q in walls)
            {
                try
                {
                    IntersectionResult result = q.Item2.Project(RevitExtensions.WithZ(point, 0d));
                    if (result != null && result.Distance <= PointTolerance)
                    {
                        XYZ re = q.Item2.Project(RevitExtensions.WithZ(point, 0d)).XYZPoint;
                        // The tangent crossed with the Z axis gives a horizontal normal to the
                        // curve at the snapped position.
                        XYZ awd = GeometryUtils.GetCurveTangentAtPoint(re, q.Item2, false);
                        XYZ awd2 = awd.CrossProduct(XYZ.BasisZ);

                        try
                        {
                            List<WallFaceData> wallFaces = [.. faces.Where(f => f.Wall.Id.Equals(q.Item1.Id))];
                            foreach (WallFaceData item in wallFaces)
                            {
                                double faceHeight = GeometryUtils.GetFaceHeight(item.Face);
                                // Each face of this wall is tried with the point lifted to that
                                // face's height; the first face it projects onto within tolerance
                                // is used.
                                IntersectionResult result2 = item.Face.Project(RevitExtensions.WithZ(point, faceHeight));
                                if (result2 != null && result2.Distance <= PointTolerance)
                                {
                                    XYZ ch = GetFaceDirection((PlanarFace)item.Face);
                                    double ch2 = ch.AngleOnPlaneTo(awd2, XYZ.BasisZ);
                                    double ch3 = ch.AngleOnPlaneTo(awd2.Negate(), XYZ.BasisZ);
                                    // The face direction is signed to the way with the smaller
                                    // counterclockwise angle to the curve normal, and the point is
                                    // moved onto the face with its own Z kept.
                                    awd2 = ch2 < ch3 ? ch : ch.Negate();
                                    point = RevitExtensions.WithZ(result2.XYZPoint, point.Z);
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Outer lies against the normal and inner along it, each half the offset
                        // away.
                        XYZ ss = point + awd2.Negate() * shotenB / 2d;
                        XYZ ss2 = point + awd2 * shotenB / 2d;

                        outerB.Add(ss);
                        innerB.Add(ss2);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        // C points go through the same steps and fill the C output lists.
        foreach (XYZ t in pointsC)
        {
            XYZ point = t;

            foreach (var q in walls)
            {
                try
                {
                    IntersectionResult result = q.Item2.Project(RevitExtensions.WithZ(point, 0d));
                    if (result != null && result.Distance <= PointTolerance)
                    {
                        XYZ re = q.Item2.Project(RevitExtensions.WithZ(point, 0d)).XYZPoint;
                        XYZ awd = GeometryUtils.GetCurveTangentAtPoint(re, q.Item2, false);
                        XYZ awd2 = awd.CrossProduct(XYZ.BasisZ);

                        try
                        {
                            List<WallFaceData> wallFaces = [.. faces.Where(f => f.Wall.Id.Equals(q.Item1.Id))];
                            foreach (WallFaceData item in wallFaces)
                            {
                                double faceHeight = GeometryUtils.GetFaceHeight(item.Face);
                                IntersectionResult result2 = item.Face.Project(RevitExtensions.WithZ(point, faceHeight));
                                if (result2 != null && result2.Distance <= PointTolerance)
                                {
                                    XYZ ch = GetFaceDirection((PlanarFace)item.Face);
                                    double ch2 = ch.AngleOnPlaneTo(awd2, XYZ.BasisZ);
                                    double ch3 = ch.AngleOnPlaneTo(awd2.Negate(), XYZ.BasisZ);
                                    awd2 = ch2 < ch3 ? ch : ch.Negate();
                                    point = RevitExtensions.WithZ(result2.XYZPoint, point.Z);
                                    break;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        XYZ ss = point + awd2.Negate() * shotenB / 2d;
                        XYZ ss2 = point + awd2 * shotenB / 2d;

                        outerC.Add(ss);
                        innerC.Add(ss2);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        return (outerB, innerB, outerC, innerC);
    }

    /// <summary>
    /// 面の水平方向ベクトルの取得
    /// </summary>
    /// <param name="face"></param>
    /// <returns></returns>
    private static XYZ GetFaceDirection(PlanarFace face)
    {
        // For a face whose X axis is vertical, the Y axis is returned; otherwise the X axis is
        // used as the horizontal direction.
        bool vertical = face.XVector.IsAlmostEqualTo(XYZ.BasisZ) || face.XVector.IsAlmostEqualTo(XYZ.BasisZ.Negate());
        XYZ direction;
        if (vertical)
        {
            direction = face.YVector;
        }
        else
        {
            direction = face.XVector;
        }
        return direction;
    }
}
