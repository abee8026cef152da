/*
 * Turns a loose set of Revit curves into closed curve loops. NormalizeCurves drops nulls and
 * duplicates and halves arcs and ellipses, SnapCurveEndpoints and TryChainCurve close small gaps
 * and order curves, and GetCurveLoops chains curves into CurveLoop objects. Rebuilt curves come
 * from CreateConnectingCurve, which may route a spline through ConvertToDetailCurve; that method
 * creates model curves in a temporary transaction and converts them in a floor plan view.
 * GetCurvePlane and SampleCurvePoints are geometric helpers, and ReplaceLineRunsWithArcs refits
 * runs of consecutive lines through the RentaVex library. Several methods change the lists they
 * are given.
 */
using RentaVex;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

static class CurveLoopHelpers
{
    /// <summary>
    /// Distance limit, in Revit internal length units, under which TryChainCurve joins curves and
    /// SnapCurveEndpoints moves a start point onto another curve's end.
    /// </summary>
    private static double Tolerance = 0.01;

    private static double SmallTolerance = 0.001;

    /// <summary>
    /// Lazily yields one CurveLoop per connected chain, consuming a copy of curves so the caller's
    /// list keeps its contents. Each pass removes at least the seed curve from the copy, so the
    /// loop ends once every curve has been placed in some chain. Because enumeration is deferred,
    /// any exception from CurveLoop.Create for a non-contiguous chain surfaces while the caller
    /// iterates.
    /// </summary>
    public static IEnumerable<CurveLoop> GetCurveLoops(List<Curve> curves, Document doc, bool isModel)
    {
        // Picks the distinct end point of the remaining curves (exact coordinate equality) with
        // the largest X+Y+Z; for end points (0,0,0), (2,1,0) and (1,1,2) the sums are 0, 3 and 4,
        // so (1,1,2) wins.
        static XYZ GetNativeXYZ(List<Curve> nativeCurves)
            => nativeCurves
            .ToList()
            .SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) })
            .GroupBy(p => new { p.X, p.Y, p.Z })
            .Select(g => g.First())
            .OrderByDescending(p => p.X + p.Y + p.Z)
            .First();

        var nativeCurves = curves.ToList();
        while (nativeCurves.Any())
        {
            // Removes the curves it chains from nativeCurves, the same list the while condition
            // checks.
            var copyCurves = CurveUnicalDrawer(nativeCurves);
            if (copyCurves.Count() == 0)
                continue;
            yield return CurveLoop.Create(copyCurves.ToList());

            static IEnumerable<Curve> CurveUnicalDrawer(List<Curve> nativeCurves)
            {
                // The seed is a Line whose end point matches the picked point exactly in X
                // and Y. Z is ignored and no tolerance applies. If none matches, the first
                // remaining curve is used.
                var copyCurves = new List<Curve>()
            {
            nativeCurves
                .FirstOrDefault(n=>n is Line
                && n.GetEndPoint(1).X == GetNativeXYZ(nativeCurves).X
                && n.GetEndPoint(1).Y == GetNativeXYZ(nativeCurves).Y) ?? nativeCurves.First()
            };
                nativeCurves.Remove(copyCurves.First());

                // Grows the chain forward first; only when nothing starts at the chain's end does
                // it try to prepend a curve ending at the chain's start, and it returns when
                // neither side can grow. Matching here uses IsAlmostEqualTo, not Tolerance.
                while (true)
                {
                    var lastPoint = copyCurves.Last().GetEndPoint(1);
                    var nextCurve = nativeCurves.FirstOrDefault(n => n.GetEndPoint(0).IsAlmostEqualTo(lastPoint));

                    if (nextCurve == null || copyCurves.Contains(nextCurve))
                    {
                        var firstPoint = copyCurves.First().GetEndPoint(0);
                        var previousCurve = nativeCurves.FirstOrDefault(n => n.GetEndPoint(1).IsAlmostEqualTo(firstPoint));

                        if (previousCurve == null || copyCurves.Contains(previousCurve))
                            return copyCurves;

                        copyCurves.Insert(0, previousCurve);
                        nativeCurves.Remove(previousCurve);
                        continue;
                    }

                    copyCurves.Add(nextCurve);
                    nativeCurves.Remove(nextCurve);
                }
            }
        }
    }

    /// <summary>
    /// Moves at most one curve from curves into the chain nativeCurves. The curve is appended if it
    /// starts within Tolerance of the chain's last end point, or prepended if it ends within
    /// Tolerance of the chain's first start point. The result tells whether a curve moved, so
    /// callers can repeat until false. nativeCurves must be non-empty, as First and Last throw
    /// otherwise.
    /// </summary>
    public static bool TryChainCurve(List<Curve> curves, List<Curve> nativeCurves)
    {
        static double DistanceBetweenPoints(Curve curve1, Curve curve2)
            => curve1
            .GetEndPoint(1)
            .DistanceTo(curve2
            .GetEndPoint(0));

        // last holds the chain's first curve and first its final curve; the distance checks below
        // use them that way.
        var last = nativeCurves.First();
        var first = nativeCurves.Last();

        foreach (var curve in curves)
        {
            var distEnd = DistanceBetweenPoints(first, curve);
            var endPoint = distEnd < Tolerance;

            if (endPoint)
            {
                nativeCurves.Add(curve);
                // Returning right after Remove keeps the foreach from continuing over a list it
                // just changed.
                curves.Remove(curve);
                return true;
            }

            var distBegin = DistanceBetweenPoints(curve, last);
            var beginPoint = distBegin < Tolerance;

            if (beginPoint)
            {
                nativeCurves.Insert(0, curve);
                curves.Remove(curve);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Closes small gaps in place and returns the same list. For every curve but the last, any
    /// other curve whose start lies within Tolerance of its end, without already being almost
    /// equal, is rebuilt by CreateConnectingCurve to start exactly there. For the last curve only
    /// the first curve is checked, and it is rebuilt whenever the two points are not almost equal,
    /// with no Tolerance limit.
    /// </summary>
    public static List<Curve> SnapCurveEndpoints(List<Curve> loops, Document doc)
    {
        for (var i = 0; i < loops.Count; i++)
        {
            var lastPoint = loops[i].GetEndPoint(1);
            if (i.Equals(loops.Count - 1))
            {
                if(!loops[0].GetEndPoint(0).IsAlmostEqualTo(lastPoint))
                    loops[0] = CreateConnectingCurve(lastPoint, loops[0], doc, false);
                continue;
            }
            for (var j = 0; j < loops.Count; j++)
            {
                if (i.Equals(j))
                    continue;
                var firstPoint = loops[j].GetEndPoint(0);
                var distance = firstPoint.DistanceTo(lastPoint);
                if (!firstPoint.IsAlmostEqualTo(lastPoint) && distance < Tolerance)
                    loops[j] = CreateConnectingCurve(lastPoint, loops[j], doc, false); 
            }   
        }
        return loops;
    }

    /// <summary>
    /// Returns a curve that starts at point and keeps curve's end point, or curve itself when every
    /// attempt throws. A line is rebuilt directly; other curves are tessellated and the first
    /// sample is replaced by point before fitting a HermiteSpline. A HermiteSpline is first
    /// converted with NurbSpline.CreateCurve: a line result gives a line from point, an arc or
    /// ellipse result gives the detail-curve conversion as is, and otherwise the spline falls
    /// through to the tessellation path.
    /// </summary>
    public static Curve CreateConnectingCurve(XYZ point, Curve curve, Document doc, bool isModel)
    {
        if (curve is HermiteSpline spline)
        {
            try
            {
                var newSpline = NurbSpline.CreateCurve(spline);

                if (newSpline is Line)
                {
                    var newLine = Line.CreateBound(point, spline.GetEndPoint(1));
                    return newLine;
                }

                if (newSpline is Arc || newSpline is Ellipse)
                {
                    if (doc != null && doc.IsValidObject)
                    {
                        var newSplineInModelOriginal = ConvertToDetailCurve(newSpline, doc);
                        if (newSplineInModelOriginal != null)
                        {
                            return newSplineInModelOriginal;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        if (curve is Line)
        {
            try
            {
                var newLine = Line.CreateBound(point, curve.GetEndPoint(1));
                return newLine;
            }
            catch (Exception) { }
        }
        else
        {
            try
            {
                var points = curve.Tessellate().ToList();
                points.RemoveAt(0);
                points.Insert(0, point);
                // Exact duplicates are dropped, for example when point coincides with the second
                // sample, so repeated points do not reach HermiteSpline.Create.
                points = points.GroupBy(p => new { p.X, p.Y, p.Z }).Select(g => g.First()).ToList();
                var newSpline = HermiteSpline.Create(points, false);
                return newSpline;
            }
            catch (Exception) { }

        }

        return curve;
    }

    /// <summary>
    /// Gives back the curve's geometry after a round trip through a detail curve, moved to offset
    /// by SetCurveElevation. It returns null when the static IsCanConvertModelCurvesToDetailCurves
    /// flag is off, the curve has no plane, no conversion succeeds, or any step throws. A model
    /// curve is placed on a sketch plane through the curve's plane and converted in a floor plan
    /// view, trying views until one conversion returns curves.
    /// </summary>
    public static Curve ConvertToDetailCurve(this Curve curve, Document doc, double offset = 0.0)
    {
        if (!CreateFilledRegionFromSurface_2019.Command.CreateFilledRegionFromSurface_2019Command.IsCanConvertModelCurvesToDetailCurves)
            return null;

        Curve newCurve = null;
        try
        {
            var plane = GetCurvePlane(curve);
            if (plane == null) return null;

            // A transaction is opened only when the document is not already modifiable. The
            // rollback runs whenever that transaction was started, so no model or detail curve is
            // left behind in that case.
            using var transaction = new Transaction(doc);
            if (!doc.IsModifiable)
                transaction.Start("Convert to Detail Curves");


            // Non-template floor plans sorted by their level's elevation, so the lowest plan is
            // tried first.
            var viewPlans = new FilteredElementCollector(doc)
                .OfClass(typeof(ViewPlan))
                .Cast<ViewPlan>()
                .Where(vp => vp.ViewType == ViewType.FloorPlan && !vp.IsTemplate)
                .OrderBy(vp => vp.GenLevel.Elevation)
                .ToList();

            if (!viewPlans.Any())
            {
                // With no floor plan in the document, a structural plan is created on the lowest
                // level using the first structural plan view family type.
                var viewPlan = new FilteredElementCollector(doc)
                    .OfClass(typeof(Level))
                    .Cast<Level>()
                    .OrderBy(lv => lv.Elevation).FirstOrDefault();

                var viewFamilyType = new FilteredElementCollector(doc)
                    .OfClass(typeof(ViewFamilyType))
                    .Cast<ViewFamilyType>()
                    .FirstOrDefault(v => v.ViewFamily == ViewFamily.StructuralPlan);
                viewPlans.Add(ViewPlan.Create(doc, viewFamilyType.Id, viewPlan.Id));
            }

            foreach (var viewPlan in viewPlans)
            {
                var newModelCurve = doc.Create.NewModelCurve(curve, SketchPlane.Create(doc, plane));
                var modelCurveArray = new ModelCurveArray();
                modelCurveArray.Append(newModelCurve);

                var detailCurves = doc.ConvertModelToDetailCurves(viewPlan, modelCurveArray);
                if (detailCurves != null && detailCurves.Cast<DetailCurve>().First() != null)
                {
                    // The geometry is cloned so the returned curve is a separate copy from the
                    // detail curve element, which the rollback removes when a transaction was
                    // started.
                    newCurve = CoordinateExtensions.SetCurveElevation(detailCurves
                        .Cast<DetailCurve>()
                        .First().GeometryCurve, offset)
                        .Clone();

                    break;
                }
            }
            if (transaction.HasStarted())
                transaction.RollBack();
        }
        catch { }

        return newCurve;
    }

    /// <summary>
    /// Finds a plane containing the curve, or null. CurveLoop.GetPlane is tried first; if it throws
    /// or gives null, the plane through the curve's points at normalized parameters 0, 0.5 and 1 is
    /// accepted only when every tessellation point lies within 1e-9 of it. Curves tessellating to
    /// fewer than three points, such as a straight line, return null at that stage.
    /// </summary>
    public static Plane GetCurvePlane(this Curve curve)
    {
        var curveLoop = CurveLoop.Create(new List<Curve> { curve });

        try
        {
            var plane = curveLoop.GetPlane();
            if (plane != null)
                return plane;
        }
        catch { }

        var points = curve.Tessellate().ToList();
        if (points.Count < 3)
            return null;
        try
        {
            var pointPlane = new List<XYZ>();
            // 0, 0.5 and 1.0 are exact in binary, so the loop runs exactly three times.
            for (var i = 0d; i <= 1; i += 0.5)
                pointPlane.Add(curve.Evaluate(i, true));

            var newPlane = Plane.CreateByThreePoints(pointPlane[0], pointPlane[1], pointPlane[2]);

            foreach (var point in points)
            {
                newPlane.Project(point, out _, out var distance);
                if (distance > 1e-9)
                    return null;
            }
            return newPlane;
        }
        catch { }
        return null;
    }

    /// <summary>
    /// Yields the two end points shifted sideways by distance, using the tangent at the middle
    /// parameter turned a quarter turn in XY, with the tangent's Z kept unrotated. For a line from
    /// (0,0,0) to (5,0,0) and distance 2 the tangent is (1,0,0) and the shift (0,2,0), giving
    /// (0,2,0) and (5,2,0). Null or unbound curves yield nothing.
    /// </summary>
    public static IEnumerable<XYZ> SampleCurvePoints(this Curve curve, double distance)
    {
        if (curve == null || !curve.IsBound)
        {
            yield break;
        }

        XYZ p0 = curve.GetEndPoint(0);
        XYZ p1 = curve.GetEndPoint(1);
        XYZ t = (curve.ComputeDerivatives((curve.GetEndParameter(0) + curve.GetEndParameter(1)) / 2, false).BasisX).Normalize();
        XYZ n = new XYZ(-t.Y, t.X, t.Z) * distance;

        yield return p0 + n;
        yield return p1 + n;
    }

    /// <summary>
    /// Returns a new list with nulls and duplicates removed and every arc and ellipse split into
    /// two halves, keeping only bound curves; an empty input comes back as the same list.
    /// Duplicates are curves whose tessellated point lists PointListEqualityComparer treats as
    /// equal, and the first of each group is kept.
    /// </summary>
    public static List<Curve> NormalizeCurves(List<Curve> curves)
    {
        if (!curves.Any())
        {
            return curves;
        }

        curves = curves
            .Where(n => n != null)
            .GroupBy(n => n.Tessellate().ToList(), new FilledRegionMy.Entities.Geometry.CurveFunctions.PointListEqualityComparer())
            .Select(g => g.First())
            .ToList();

        var oneCurveLoopsResult = curves
            .Where(n => n is Ellipse || n is Arc)
            .ToList();

        if (oneCurveLoopsResult.Any())
        {
            foreach (var curve in oneCurveLoopsResult)
            {
                if (curve is Arc arc)
                {
                    try
                    {
                        // Each arc is replaced by two halves on its own basis, split at its
                        // middle parameter. The loop
                        // iterates a separate list, so changing curves here is allowed.
                        var start = arc.IsBound ? arc.GetEndParameter(0) : 0;
                        var end = arc.IsBound ? arc.GetEndParameter(1) : 2 * Math.PI;
                        // For an unbound circle the halves run from 0 to π and from π to 2π; for a
                        // bound arc from 0 to π/2 the split falls at π/4.
                        var arc1 = Arc.Create(arc.Center, arc.Radius, start, (start + end) / 2, arc.XDirection, arc.YDirection);
                        var arc2 = Arc.Create(arc.Center, arc.Radius, (start + end) / 2, end, arc.XDirection, arc.YDirection);
                        curves.Add(arc1);
                        curves.Add(arc2);
                        curves.Remove(curve);
                    }
                    catch (Exception) { }
                    continue;
                }

                if (curve is Ellipse ellipse)
                {
                    try
                    {
                        // The middle parameter value splits the ellipse.
                        var start = ellipse.IsBound ? ellipse.GetEndParameter(0) : 0;
                        var end = ellipse.IsBound ? ellipse.GetEndParameter(1) : 2 * Math.PI;
                        var ellipse1 = Ellipse.CreateCurve(ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, ellipse.XDirection, ellipse.YDirection, start, (start + end) / 2);
                        var ellipse2 = Ellipse.CreateCurve(ellipse.Center, ellipse.RadiusX, ellipse.RadiusY, ellipse.XDirection, ellipse.YDirection, (start + end) / 2, end);
                        curves.Add(ellipse1);
                        curves.Add(ellipse2);
                        curves.Remove(curve);
                    }
                    catch (Exception) { }
                }
            }
        }

        // This drops any full circle or ellipse whose split threw, since it is still unbound.
        curves = curves.Where(c => c != null && c.IsBound).ToList();
        return curves;
    }

    /// <summary>
    /// Collects runs of adjacent Line curves in list order, keeping runs of two or more; any
    /// non-line ends a run and single lines are dropped. For line, line, arc, line, line, line the
    /// result is one group of two and one of three lines. Runs are not joined across the end and
    /// start of the list.
    /// </summary>
    public static List<List<Line>> GroupConsecutiveLines(List<Curve> curves)
    {
        var curvessGroup = new List<List<Line>>();
        List<Line> singleCurve = null;
        foreach (var curve in curves)
        {
            if (curve is Line)
            {
                if (singleCurve == null)
                {
                    singleCurve = new List<Line>();
                }
                singleCurve.Add(curve as Line);
                continue;
            }

            if (singleCurve != null)
            {
                if (singleCurve.Count > 1)
                {
                    curvessGroup.Add(singleCurve);
                }

                singleCurve = null;
            }
        }

        if (singleCurve != null && singleCurve.Count > 1)
        {
            curvessGroup.Add(singleCurve);
        }

        return curvessGroup;
    }

    /// <summary>
    /// Refits each run of consecutive lines with curves built by RentaVex from the run's distinct
    /// end points, splicing them into the loop's curve list at the run's position. A run whose fit
    /// throws is left as it was. The new loop is returned only if it can be built, is non-empty and
    /// is closed; otherwise the input loop comes back.
    /// </summary>
    public static CurveLoop ReplaceLineRunsWithArcs(this CurveLoop curveLoop, Document doc)
    {
        var curves = curveLoop.ToList();
        var curveGroups = GroupConsecutiveLines(curves);

        if (!curveGroups.Any()) return curveLoop;

        foreach (var curveGroup in curveGroups)
        {
            try
            {
                var points = curveGroup.SelectMany(l => new[] { l.GetEndPoint(0), l.GetEndPoint(1) }).ToList();
                points = points.GroupBy(p => new { p.X, p.Y, p.Z }).Select(g => g.First()).ToList();
                var rentaVex = new RentaVex.RentaVex(0.0032808398950131233, 12);

                var newCurveLoop = rentaVex.ToCurveLoop(points, false);

                // The index is looked up for each run, so earlier splices that changed the list
                // length do not shift the position used.
                int index = curves.IndexOf(curveGroup.First());
                curves.RemoveRange(index, curveGroup.Count);
                curves.InsertRange(index, newCurveLoop.ToList());
            }
            catch (Exception) { }
        }
                        
        try
        {
            var curveLoopResult = CurveLoop.Create(curves);
            return curveLoopResult != null && curveLoopResult.Any() && !curveLoopResult.IsOpen() ? curveLoopResult : curveLoop;
        }
        catch (Exception) { }

        return curveLoop;
    }
}
