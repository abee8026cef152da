/*
 * Extension helpers for a Revit add-in that cover small list and number utilities, XYZ and curve
 * geometry (flattening, extending, projecting, finding vertical edges), reading solids from
 * elements, copying a SolidGroupBuilder, and choosing a model view to activate. Most methods are
 * independent and do not modify their inputs. The exceptions are EnsureCounterclockwise, which
 * flips the loop it is given, and ProjectToPlanView, GetWallSolidsWithoutVoids and
 * ActivateDefaultView, which create, delete or switch things in the Revit document. The only
 * shared state is the fixed set of view types together with its rank table, which IsModelView,
 * GetActiveOrFirstView and ActivateDefaultView use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal static class RevitExtensions
{
    /// <summary>
    /// View types that IsModelView accepts. Any view type not listed here, such as schedules or
    /// sheets, is never chosen as a default view.
    /// </summary>
    private static readonly HashSet<ViewType> valid_view_types = new HashSet<ViewType>
    {
            ViewType.ThreeD,
            ViewType.FloorPlan,
            ViewType.Section,
            ViewType.CeilingPlan,
            ViewType.AreaPlan,
            ViewType.Elevation,
            ViewType.Legend,
            ViewType.DraftingView,
            ViewType.EngineeringPlan,
            ViewType.Detail,
            ViewType.Walkthrough
    };

    /// <summary>
    /// Gives each accepted view type a rank, taken from its position when the set is enumerated.
    /// GetActiveOrFirstView sorts fallback views by this rank. Every type that passes IsModelView
    /// is in the set, so the lookup there finds a key.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<ViewType, int> viewTypeOrder
            = valid_view_types.Select((vt, index) => new { vt, index })
                .ToDictionary(x => x.vt, x => x.index);


    public static List<int> IndicesOf<T>(this System.Collections.Generic.IEnumerable<T> source, T value)
    {
        // Every element is mapped to its index, or to -1 when it does not match, and the -1
        // entries are then dropped. For example, [a, b, a] searched for a gives [0, 2], and no
        // match gives an empty list. object.Equals makes two null items count as a match.
        return source
                .Select((item, index) => object.Equals(item, value) ? index : -1)
                .Where(index => index != -1)
                .ToList();
    }

    public static System.Collections.Generic.List<double> RemoveNearDuplicates(this System.Collections.Generic.IEnumerable<double> num)
    {
        var numList = num.ToList();
        // Only neighbouring values are compared, and i advances only when a pair is far enough
        // apart, so a run of close values shrinks to its last member. For example, [1.0, 1.0005,
        // 2.0] loses 1.0 and becomes [1.0005, 2.0]. The input is not sorted first.
        for (int i = 0; i < numList.Count - 1;)
        {
            if (Math.Abs(numList[i + 1] - numList[i]) < 0.001)
            {
                numList.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        return numList;
    }

    public static System.Collections.Generic.List<System.Collections.Generic.List<T>> Transpose<T>(this System.Collections.Generic.List<System.Collections.Generic.List<T>> source)
    {
        // The outer count is used as the new row length and the first inner list sets the new row
        // count. An empty outer list therefore throws, and every inner list must have at least as
        // many items as the first one. A 2x3 input gives a 3x2 result.
        int columnCount = source.Count;
        int rowCount = source[0].Count;

        var result = new System.Collections.Generic.List<System.Collections.Generic.List<T>>();

        for (int column = 0; column < rowCount; column++)
        {
            var newrow = new System.Collections.Generic.List<T>();

            for (int row = 0; row < columnCount; row++)
            {
                newrow.Add(source[row][column]);
            }
            result.Add(newrow);
        }

        return result;
    }

    public static System.Collections.Generic.List<double> CopyDoubles(this System.Collections.Generic.List<double> num)
    {
        var obj = new System.Collections.Generic.List<double>();
        for (int i = 0; i < num.Count; i++)
            obj.Add(num[i]);
        return obj;
    }

    public static double Round2(this double num) => Math.Round(num, 2);

    public static double RoundTo(this double num, int decimalPlace) => Math.Round(num, decimalPlace);

    public static double ToRadians(this double num) => (Math.PI / 180) * num;

    public static double ToDegrees(this double num) => (180 / Math.PI) * num;

    public static System.Collections.Generic.List<T> ConcatLists<T>(this System.Collections.Generic.List<T> first, System.Collections.Generic.List<T> second)
    {
        // When one side is null, the other list itself is returned rather than a copy. A new list
        // is built only when both lists are present.
        if (first == null)
            return second;
        if (second == null)
            return first;

        return first.Concat(second).ToList();
    }

    public static void SwapItems<T>(this System.Collections.Generic.IList<T> list, int pIndex, int pTarget)
    {
        T temporary = list[pIndex];
        list[pIndex] = list[pTarget];
        list[pTarget] = temporary;
    }

    public static UV CloneUV(this UV source) => new UV(source.U, source.V);

    public static XYZ CloneXYZ(this XYZ source) => new XYZ(source.X, source.Y, source.Z);

    public static Point ToPoint(this XYZ xyz) => Point.Create(xyz);

    public static System.Collections.Generic.List<Point> ToPoint(this System.Collections.Generic.List<XYZ> xyzList) => xyzList.Select(xyz => xyz.ToPoint()).ToList();

    public static XYZ WithZ(this XYZ xyz, double z) => new XYZ(xyz.X, xyz.Y, z);

    public static System.Collections.Generic.List<XYZ> SetZForAll(this System.Collections.Generic.List<XYZ> xyzList, double z) => xyzList.Select(xyz => new XYZ(xyz.X, xyz.Y, z)).ToList();

    public static Curve FlattenToZero(this Curve curve)
    {
        // The curve is moved by the negative Z of its start point, so the start lands at zero and
        // the shape keeps its slope. For example, a start at z=3 and an end at z=5 become 0 and 2.
        return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * -curve.GetEndPoint(0).Z));
    }

    public static Curve FlattenToHeight(this Curve curve, double z)
    {
        // Moves the whole curve so that its start point sits at height z. A start at 3 with z=10
        // shifts every point up by 7.
        return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (z - curve.GetEndPoint(0).Z)));
    }

    public static CurveLoop FlattenLoopToZero(this CurveLoop cl, double _)
    {
        // The first curve's start Z sets the shift for the whole loop, so only that point is sure
        // to end up at zero.
        return CurveLoop.CreateViaTransform(
            cl,
            Transform.CreateTranslation(
                XYZ.BasisZ * (-cl.First().GetEndPoint(0).Z)));
    }

    public static CurveLoop FlattenLoopToHeight(this CurveLoop cl, double z)
    {
        return CurveLoop.CreateViaTransform(
            cl,
            Transform.CreateTranslation(
                XYZ.BasisZ *
                (z - cl.First().GetEndPoint(0).Z)));
    }

    public static System.Collections.Generic.List<Curve> SelectFlatCurves(this CurveLoop source, bool outer)
    {
        // Rounds the Z component of each curve's direction to two places and collects curves with
        // ±1, meaning curves running straight up or down. With outer true the function returns
        // every other curve, and with outer false it returns only those vertical ones.
        var cL = source.ToList();
        var vCurve = new System.Collections.Generic.List<Curve>();
        foreach (var curv in cL)
        {
            var vec = curv.GetCurveDirection();
            if (vec.Z.Round2().Equals(1) || vec.Z.Round2().Equals(-1))
                vCurve.Add(curv);
        }

        if (outer)
            return cL.Except(vCurve).ToList();
        else
            return vCurve;
    }

    public static XYZ GetCurveDirection(this Curve curve)
    {
        // A Line reports its own direction. Any other curve uses the unit chord from its first
        // tessellated point to its last, so a curved edge counts as vertical only when its two
        // ends lie one above the other.
        var vec = XYZ.Zero;
        if (curve is Line line)
            vec = line.Direction;
        else
        {
            var pts = curve.Tessellate();
            vec = pts.Last().Subtract(pts.First()).Normalize();
        }

        return vec;
    }

    public static double GetMinZ(this CurveLoop cl)
    {
        // Only end points are checked, so an arc that bulges below its ends is not measured at its
        // lowest point.
        var ptList = cl.Select(crv => crv.GetEndPoint(0)).ToList();
        ptList.AddRange(cl.Select(crv => crv.GetEndPoint(1)).ToList());
        var minVal = ptList.Min(pt => pt.Z);
        return minVal;
    }

    public static double GetMaxZ(this CurveLoop cl)
    {
        // Like GetMinZ, this measures end points only.
        var ptList = cl.Select(crv => crv.GetEndPoint(0)).ToList();
        ptList.AddRange(cl.Select(crv => crv.GetEndPoint(1)).ToList());
        var maxVal = ptList.Max(pt => pt.Z);
        return maxVal;
    }

    public static bool HasLinearEdges(this Face face)
    {
        // Edges from every loop of the face are pooled. The result is true as soon as any straight
        // edge points vertically after rounding its Z direction to two places, and curved edges
        // never count.
        var edges = face.GetEdgesAsCurveLoops().SelectMany(el => el).ToList();
        var lines = edges.OfType<Line>().ToList();
        lines = lines.Where(l => l.Direction.Z.Round2() is 1 or -1).ToList();
        var result = lines.Any();
        return result;
    }

    public static System.Collections.Generic.List<Line> GetBoundingLines(this CurveLoop cl)
    {
        // Starts from the vertical curves of the loop and sorts them into upward and downward
        // runs, each using a Line's direction or a tessellated chord for other curves. A straight
        // line running downward fails the first test and is then also checked through its
        // tessellated chord.
        var outer = cl.SelectFlatCurves(false);
        if (!outer.Any())
            return new System.Collections.Generic.List<Line>();
        else
        {
            var upList = new System.Collections.Generic.List<Curve>();
            foreach (var curv in outer)
            {
                if (curv is Line line && line.Direction.Z.Round2().Equals(1))
                {
                    upList.Add(curv);
                }
                else
                {
                    var pts = curv.Tessellate();
                    var dir = pts.Last().Subtract(pts.First()).Normalize().Z;
                    if (dir.Round2().Equals(1))
                        upList.Add(curv);
                }
            }

            var downList = new System.Collections.Generic.List<Curve>();
            foreach (var curv in outer)
            {
                if (curv is Line line && line.Direction.Z.Round2().Equals(-1))
                {
                    downList.Add(curv);
                }
                else
                {
                    var pts = curv.Tessellate();
                    var dir = pts.Last().Subtract(pts.First()).Normalize().Z;
                    if (dir.Round2().Equals(-1))
                        downList.Add(curv);
                }
            }

            // Both an upward and a downward run are needed. Otherwise no pair of lines can be
            // formed and an empty list is returned.
            if (!upList.Any() || !downList.Any())
            {
                return new System.Collections.Generic.List<Line>();
            }
            // Highest end point among the upward curves. Using >= means a later point at equal
            // height replaces an earlier one.
            var up1 = upList.First().GetEndPoint(0);
            foreach (var curv in upList)
            {
                for (int i = 0; i < 2; i++)
                {
                    var pt = curv.GetEndPoint(i);
                    if (pt.Z >= up1.Z)
                        up1 = pt;
                }
            }
            // Highest end point among the downward curves.
            var up2 = downList.First().GetEndPoint(0);
            foreach (var curv in downList)
            {
                for (int i = 0; i < 2; i++)
                {
                    var pt = curv.GetEndPoint(i);
                    if (pt.Z >= up2.Z)
                        up2 = pt;
                }
            }
            // Lowest end point among the upward curves.
            var down1 = upList.First().GetEndPoint(0);
            foreach (var curv in upList)
            {
                for (int i = 0; i < 2; i++)
                {
                    var pt = curv.GetEndPoint(i);
                    if (pt.Z < down1.Z)
                        down1 = pt;
                }
            }
            // Lowest end point among the downward curves.
            var down2 = downList.First().GetEndPoint(0);
            foreach (var curv in downList)
            {
                for (int i = 0; i < 2; i++)
                {
                    var pt = curv.GetEndPoint(i);
                    if (pt.Z < down2.Z)
                        down2 = pt;
                }
            }

            try
            {
                // line1 joins the two lowest points and line2 joins the two highest points,
                // reversed so it runs from the downward side back to the upward side. If
                // CreateBound throws, for example because two points are too close together, the
                // catch returns an empty list instead of a partial pair.
                var line1 = Line.CreateBound(down1, down2);
                var line2 = Line.CreateBound(up1, up2).CreateReversed() as Line;
                return new System.Collections.Generic.List<Line> { line1, line2 };
            }
            catch
            {
                return new System.Collections.Generic.List<Line>();
            }
        }
    }

    public static SmoothedCurveLoop WrapLoop(this CurveLoop cl)
    {
        return new SmoothedCurveLoop(cl);
    }

    public static System.Collections.Generic.List<Solid> GetElementSolids(this System.Collections.Generic.List<Wall> walls)
    {
        System.Collections.Generic.List<Solid> result = new System.Collections.Generic.List<Solid>();

        foreach (Wall wall in walls)
        {
            // ComputeReferences and IncludeNonVisibleObjects are set on every geometry read in
            // this file. Only Solid objects at the top level of the geometry are kept, so solids
            // nested inside geometry instances are not collected.
            var GO = wall.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true });
            var solids = GO.Where(go => go is Solid).Cast<Solid>().Where(go => go != null).ToList();
            result.AddRange(solids);
        }
        return result;
    }

    public static System.Collections.Generic.List<Solid> GetElementSolids(this Element hostObj)
    {
        var GO = hostObj.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true });
        var solids = GO.Where(go => go is Solid).Cast<Solid>().Where(go => go != null).Select(solid => solid).ToList();
        var result = solids;
        return result;
    }

    public static System.Collections.Generic.List<Solid> GetWallSolidsWithoutVoids(this Wall hostObj, bool includingInsert, bool includingConducquitCutter, bool includingSweep, bool includingPressing)
    {
        Wall wall = hostObj;

        List<Solid> substractorSolids = new List<Solid>();

        // Collects the wall's inserts as elements, skipping ids that do not resolve and any insert
        // that is itself a wall, such as an embedded wall, so those are never deleted below.
        List<Element> substractors = wall.FindInserts(includingInsert, includingConducquitCutter, includingSweep, includingPressing)
                                    .Select(id => wall.Document.GetElement(id))
                                    .Where(el => el != null)
                                    .Where(el => el as Wall is null)
                                    .ToList();

        var cuttingVoidIds = InstanceVoidCutUtils.GetCuttingVoidInstances(wall).ToList();

        // Elements that are instance void cuts of the wall are removed from the delete list, so
        // their cuts stay in the returned geometry.
        if (cuttingVoidIds != null && cuttingVoidIds.Any())
        {
            List<Element> newElements = new List<Element>();
            foreach (var substractor in substractors)
            {
                if (!cuttingVoidIds.Any(id => substractor.Id.Equals(id)))
                {
                    newElements.Add(substractor);
                }
            }
            substractors = newElements;
        }

        if (substractors is not null && substractors.Any())
        {
            // The inserts are deleted inside a transaction, the document is regenerated so the
            // wall geometry no longer shows their openings, the solids are read, and then RollBack
            // restores the inserts. Changing this order would return the geometry from before the
            // deletion or leave the inserts deleted. The caller must be in a context where a new
            // transaction can be started.
            using (Transaction t = new Transaction(wall.Document))
            {
                t.Start("get solid");
                try
                {
                    wall.Document.Delete(substractors.Select(e => e.Id).ToList());
                }
                catch
                {
                    var tempSolids = wall.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true });
                    substractorSolids = tempSolids.Where(go => go is Solid).Cast<Solid>().Where(go => go != null).Select(solid => solid).ToList();
                    return substractorSolids;
                }
                wall.Document.Regenerate();

                substractorSolids = wall.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true }).Where(go => go is Solid).Cast<Solid>().Where(go => go != null).Select(solid => solid).ToList();

                t.RollBack();
            }
        }
        else
            substractorSolids = wall.get_Geometry(new Options() { ComputeReferences = true, IncludeNonVisibleObjects = true }).Where(go => go is Solid).Cast<Solid>().Where(go => go != null).Select(solid => solid).ToList();

        return substractorSolids;
    }

    public static CurveLoop EnsureCounterclockwise(this CurveLoop cl)
    {
        // The orientation test is made about +Z. The loop is flipped in place, so the caller's
        // object changes and is also returned.
        if (!cl.IsCounterclockwise(XYZ.BasisZ))
        {
            cl.Flip();
        }
        return cl;
    }

    public static Curve ExtendCurve(this Curve curve, double direction)
    {
        var extendEdge = curve.Clone();
        // The extension is measured in parameter units, not necessarily in length. For a curve
        // with parameters 0..10 and direction 0.1, the new range is -1..11, and a negative
        // direction shortens the curve at both ends.
        var length = extendEdge.GetEndParameter(1) - extendEdge.GetEndParameter(0);

        var st = extendEdge.GetEndParameter(0) - length * direction;
        var ed = extendEdge.GetEndParameter(1) + length * direction;

        try
        {
            // If MakeBound rejects the range, the clone is returned unchanged and the failure is
            // not reported.
            extendEdge.MakeBound(st, ed);
        }
        catch { }

        return extendEdge;
    }

    public static System.Collections.Generic.List<XYZ> CloneXyzList(this System.Collections.Generic.List<XYZ> xyzList) => xyzList.Select(xyz => new XYZ(xyz.X, xyz.Y, xyz.Z)).ToList();

    public static SmoothedCurveLoop OffsetLoop(this SmoothedCurveLoop controler, double direction)
    {
        // The default result wraps the original source loop, so a failed extension of a single
        // segment returns the loop unchanged.
        SmoothedCurveLoop result = new SmoothedCurveLoop(controler.SourceLoop);

        // A single segment is extended at both ends, using the same parameter arithmetic as
        // ExtendCurve.
        if (controler.Segments.Count.Equals(1))
        {
            var ex = controler.Segments.First().BaseCurve.Clone();
            var length = ex.GetEndParameter(1) - ex.GetEndParameter(0);

            var st = ex.GetEndParameter(0) - length * direction;
            var ed = ex.GetEndParameter(1) + length * direction;

            try
            {
                ex.MakeBound(st, ed);
            }
            catch
            {
                return result;
            }

            result = CurveLoop.Create(new System.Collections.Generic.List<Curve>() { ex }).WrapLoop();
        }
        else
        {
            // With several segments, the source loop's curves are copied, and only the start of
            // the first segment and the end of the last segment are extended. Those two replace
            // the first and last curves, while the inner curves are kept as they are.
            var bcs = controler.SourceLoop.ToList();

            var ex = controler.Segments.First().BaseCurve.Clone();
            var length = ex.GetEndParameter(1) - ex.GetEndParameter(0);
            var st = ex.GetEndParameter(0) - length * direction;
            try
            {
                ex.MakeBound(st, ex.GetEndParameter(1));
            }
            catch { }
            bcs[0] = ex;

            ex = controler.Segments.Last().BaseCurve.Clone();
            length = ex.GetEndParameter(1) - ex.GetEndParameter(0);
            var ed = ex.GetEndParameter(1) + length * direction;
            try
            {
                ex.MakeBound(ex.GetEndParameter(0), ed);
            }
            catch { }
            bcs[bcs.Count - 1] = ex;

            result = CurveLoop.Create(bcs).WrapLoop();
        }

        return result;
    }

    public static bool ContainsEdgeMidpoint(this Face face, Curve curve)
    {
        bool containingCurve;
        // Compares midpoints at normalized parameter 0.5 within Revit's IsAlmostEqualTo tolerance.
        // A curve that matches an edge only in part, or runs between different end points, can
        // still match if the midpoints coincide.
        var p = curve.Evaluate(0.5, true);
        containingCurve = false;
        foreach (EdgeArray eachEdgeArray in face.EdgeLoops)
        {
            // Stops scanning the rest of the loops once a match has been found.
            if (containingCurve)
                break;
            foreach (Edge oneEdge in eachEdgeArray)
            {
                var compareP = oneEdge.AsCurve().Evaluate(0.5, true);
                if (p.IsAlmostEqualTo(compareP))
                {
                    containingCurve = true;
                    break;
                }
            }
        }
        return containingCurve;
    }

    public static System.Collections.Generic.List<XYZ> SimplifyPoints(this System.Collections.Generic.List<XYZ> xyzList, double direction)
    {
        // First merges points that are equal to nine decimal places, then hands the result and
        // direction to GeometryHelper2.RemoveNearbyPoints.
        xyzList = xyzList.DistinctRoundedList(9);

        xyzList = GeometryHelper2.RemoveNearbyPoints(xyzList, direction);

        var result = xyzList;
        return result;
    }

    public static System.Collections.Generic.List<XYZ> DistinctRoundedList(this System.Collections.Generic.List<XYZ> xyzList, int num)
    {
        // Points are grouped by coordinates rounded to num places, and the first point of each
        // group is kept unrounded in first-appearance order. With num=2, (1.001, 0, 0) and (1.004,
        // 0, 0) both become (1.00, 0, 0), so only the first point is kept. Points near a rounding
        // boundary, such as 1.004 and 1.006, can fall into different groups.
        return xyzList.GroupBy(xyz => new
        {
            X = Math.Round(xyz.X, num),
            Y = Math.Round(xyz.Y, num),
            Z = Math.Round(xyz.Z, num)
        })
        .Select(g => g.First())
        .ToList();
    }

    public static System.Collections.Generic.List<XYZ> DistinctRoundedIList(this System.Collections.Generic.IList<XYZ> xyzList, int num)
    {
        // Same grouping as DistinctRoundedList, for an IList input.
        return xyzList.GroupBy(xyz => new
        {
            X = Math.Round(xyz.X, num),
            Y = Math.Round(xyz.Y, num),
            Z = Math.Round(xyz.Z, num)
        })
        .Select(g => g.First())
        .ToList();
    }

    public static System.Collections.Generic.List<XYZ> DistinctRoundedEnumerable(this System.Collections.Generic.IEnumerable<XYZ> xyzList, int num)
    {
        // Same grouping as DistinctRoundedList, for any sequence.
        return xyzList.GroupBy(xyz => new
        {
            X = Math.Round(xyz.X, num),
            Y = Math.Round(xyz.Y, num),
            Z = Math.Round(xyz.Z, num)
        })
        .Select(g => g.First())
        .ToList();
    }

    public static XYZ ProjectOntoPlane(this Plane plane, XYZ p)
    {
        // Subtracts the signed distance along the normal, treating the normal as unit length. For
        // a plane through the origin with normal +Z, the point (1, 2, 5) has d=5 and projects to
        // (1, 2, 0).
        double d = SignedDistanceToPlane(plane, p);
        XYZ vector = p - (d * plane.Normal);
        XYZ projectedXYZ = vector;
        return projectedXYZ;
    }

    public static double SignedDistanceToPlane(Plane plane, XYZ p)
    {
        // The value is positive on the side the normal points to and negative on the other side.
        XYZ v = p - plane.Origin;
        double dist = plane.Normal.DotProduct(v);
        return dist;
    }

    public static Curve ProjectToPlanView(this Curve curve, double height)
    {
        Curve extendEdge = null;
        try
        {
            // The sketch plane is horizontal through the curve's start, so a curve that does not
            // lie flat at that height makes NewModelCurve throw, and the spline fallback below
            // takes over.
            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, curve.GetEndPoint(0));
            // Plan views tied to a level, sorted by level elevation, are tried in turn. The first
            // view that yields a detail curve supplies the result.
            var viewPlans = new FilteredElementCollector(RevitSession.ActiveDocument)
                             .OfClass(typeof(ViewPlan))
                             .Cast<ViewPlan>()
                             .Where(plan => plan != null && plan.GenLevel != null)
                             .OrderBy(plan => plan.GenLevel.Elevation)
                             .ToList();
            // When the document has no plan views, a floor plan is created on the first level
            // found with the first floor plan view family type. This and the model curve creation
            // below change the active document, so the caller must have an open transaction.
            if (!viewPlans.Any())
            {
                var level = new FilteredElementCollector(RevitSession.ActiveDocument)
                                .OfClass(typeof(Level)).Cast<Level>().FirstOrDefault();
                var viewFamilyType = new FilteredElementCollector(RevitSession.ActiveDocument)
                                       .OfClass(typeof(ViewFamilyType))
                                       .Cast<ViewFamilyType>().FirstOrDefault(o => o.ViewFamily == ViewFamily.FloorPlan);
                viewPlans.Add(ViewPlan.Create(RevitSession.ActiveDocument, viewFamilyType.Id, level.Id));
            }


            foreach (var viewPlan in viewPlans)
            {
                // A fresh model curve is created for each view tried and converted to detail
                // curves in that view. The elements created here are not removed by this method.
                var modelC = RevitSession.ActiveDocument.Create.NewModelCurve(curve, SketchPlane.Create(RevitSession.ActiveDocument, plane));
                var addplan = new ModelCurveArray();
                addplan.Append(modelC);
                var detailCurves = RevitSession.ActiveDocument.ConvertModelToDetailCurves(viewPlan, addplan);
                if (detailCurves is null)
                    continue;
                if (detailCurves.Cast<DetailCurve>().First() is null)
                    continue;

                extendEdge = detailCurves.Cast<DetailCurve>().First().GeometryCurve.FlattenToHeight(height);
                break;
            }
        }
        catch (Exception)
        {
        }

        // Fallback, also used after any swallowed exception above: tessellates the curve, sets
        // every point to the given height and fits a Hermite spline through the points. If that
        // also fails, the method returns null.
        if (extendEdge is null)
        {
            try
            {
                var newXyz = curve.Tessellate().Select(xyz => xyz.WithZ(height)).ToList();
                extendEdge = HermiteSpline.Create(newXyz, false);
            }
            catch
            {
            }
        }
        return extendEdge;
    }

    public static System.Collections.Generic.List<XYZ> GetBoxCorners(this BoundingBoxXYZ boundBox, bool withTransform)
    {
        var ptList = new System.Collections.Generic.List<XYZ>();
        // The first four corners form the bottom face at Min.Z, in the order (minX,minY),
        // (minX,maxY), (maxX,maxY), (maxX,minY). The next four repeat that order on the top face
        // at Max.Z.
        ptList.Add(new XYZ(boundBox.Min.X, boundBox.Min.Y, boundBox.Min.Z));
        ptList.Add(new XYZ(boundBox.Min.X, boundBox.Max.Y, boundBox.Min.Z));
        ptList.Add(new XYZ(boundBox.Max.X, boundBox.Max.Y, boundBox.Min.Z));
        ptList.Add(new XYZ(boundBox.Max.X, boundBox.Min.Y, boundBox.Min.Z));
        ptList.Add(new XYZ(boundBox.Min.X, boundBox.Min.Y, boundBox.Max.Z));
        ptList.Add(new XYZ(boundBox.Min.X, boundBox.Max.Y, boundBox.Max.Z));
        ptList.Add(new XYZ(boundBox.Max.X, boundBox.Max.Y, boundBox.Max.Z));
        ptList.Add(new XYZ(boundBox.Max.X, boundBox.Min.Y, boundBox.Max.Z));
        // Min and Max are in the box's own coordinates, and withTransform maps the corners through
        // the box's Transform into model coordinates.
        if (withTransform)
            ptList = ptList.Select(pt => boundBox.Transform.OfPoint(pt)).ToList();

        var result = ptList;
        return result;
    }

    public static SolidGroupBuilder CloneElementSnapshot(this SolidGroupBuilder p)
    {
        SolidGroupBuilder result = new SolidGroupBuilder();
        result.ElementIds = new System.Collections.Generic.List<int>();
        foreach (var index in p.ElementIds)
        {
            result.ElementIds.Add(index);
        }
        result.SolidGroups
        = new System.Collections.Generic.List<(int, System.Collections.Generic.List<Solid>, System.Collections.Generic.List<Solid>, System.Collections.Generic.List<CurveLoopInfo>, System.Collections.Generic.List<CurveLoopInfo>)>();
        // New lists are built for each group, but the Solid and CurveLoopInfo objects in them are
        // shared with the source.
        foreach (var item in p.SolidGroups)
        {
            result.SolidGroups.Add((item.Item1, item.Item2.Select(solid => solid).ToList(),
            item.Item3.Select(solid => solid).ToList(),
              item.Item4.Select(link => link).ToList(),
              item.Item5.Select(link => link).ToList()));
        }
        result.Segments
        = new System.Collections.Generic.List<(ChainSegment, System.Collections.Generic.List<XYZ>, System.Collections.Generic.List<XYZ>)>();
        foreach (var segment in p.Segments)
        {
            // Segment point lists are copied point by point with CloneXyzList, while the
            // ChainSegment item itself is shared.
            result.Segments.Add((segment.Item1, segment.Item2.CloneXyzList(), segment.Item3.CloneXyzList()));
        }
        result.LevelId = p.LevelId;
        // The instance is looked up again by id in the active document, so the copy holds null if
        // the id does not resolve there. Instance, StartPoint, EndPoint, Axis, Boundary and Origin
        // must all be non-null on the source or a NullReferenceException is thrown.
        result.Instance = RevitSession.ActiveDocument.GetElement(p.Instance.Id) as FamilyInstance;
        result.StartPoint = p.StartPoint.CloneXYZ();
        result.EndPoint = p.EndPoint.CloneXYZ();
        result.Width = p.Width;
        result.Height = p.Height;
        result.Axis = p.Axis.Clone() as Line;
        result.Mode = p.Mode;
        result.Boundary = p.Boundary.Clone();
        result.Edge = p.Edge;
        result.Origin = p.Origin.CloneXYZ();
        result.Tag = p.Tag;

        return result;
    }

    public static bool IsModelView(this View view)
    {
        // Null, invalid or template views are rejected before the type check.
        if (view?.IsValidObject != true || view.IsTemplate) return false;

        return valid_view_types.Contains(view.ViewType);
    }

    public static View GetActiveOrFirstView(this UIDocument uidoc)
    {
        if (uidoc?.IsValidObject != true) return null;

        // Prefers the first open UI view that is a model view. A view id that does not resolve
        // gives null, which IsModelView rejects.
        var openView = uidoc.GetOpenUIViews()
                      .Select(uiView => uidoc.Document.GetElement(uiView.ViewId) as View)
                      .Where(v => v.IsModelView())
                      .FirstOrDefault();

        if (openView != null) return openView;

        // Otherwise takes any model view in the document, ranked by viewTypeOrder. The method
        // returns null when the document has none.
        var anyView = new FilteredElementCollector(uidoc.Document)
                        .OfClass(typeof(View))
                        .Cast<View>()
                        .Where(v => v.IsModelView())
                        .OrderBy(v => viewTypeOrder[v.ViewType])
                        .FirstOrDefault();

        return anyView;
    }

    public static void ActivateDefaultView(this UIDocument uidoc)
    {
        try
        {
            if (uidoc?.IsValidObject != true)
                return;

            // Only switches views when the active graphical view is missing or is not a model
            // view. Any failure while switching is swallowed.
            if (uidoc?.ActiveGraphicalView?.IsModelView() != true)
            {
                uidoc.ActiveView = uidoc.GetActiveOrFirstView();
            }
        }
        catch (Exception)
        {
        }
    }
}
