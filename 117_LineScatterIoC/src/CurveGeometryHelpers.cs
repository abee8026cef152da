/*
 * Geometry helpers for Revit points, curves and curve loops. NormalizePoints cleans a point list
 * in two passes: it drops points with identical invariant text, then thins points lying within a
 * tolerance of a kept point. ConnectCurvesIntoLoops chains loose curves end to end into CurveLoop
 * objects and removes curves from the caller's list as its sequence is enumerated. The loop
 * extensions convert between a length from the loop start, a 0..1 fraction of the total length and
 * a point on a member curve. ProjectPointOnLoop goes the other way, from a point to that length.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using System;
using LineScatterIoC.Entities.ItemCurveManagerCommandNS.CreatorNS.PostCreatorNS.PostRotatorCtorNS.CurveAlignerNS;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static partial class CurveGeometryHelpers
{

    /// <summary>
    /// Join tolerance that ConnectCurvesIntoLoops uses when the caller passes null.
    /// </summary>
    private static double Tolerance = 0.001;

    /// <summary>
    /// Keeps the first point of each cluster: every point within tolerance of the point at index is
    /// removed, and index moves on only when no neighbour is left. Distances are measured from that
    /// anchor only, so with tolerance 0.001, A, B at 0.0008 and C at 0.0016 from A give A and C.
    /// </summary>
    public static List<XYZ> ThinPointsByDistance(List<XYZ> points, double tolerance)
    {
        if (!CollectionHelper.HasItems(points))
            return new List<XYZ>();

        // Where(...).ToList() builds a new list, so the removals below leave the caller's list
        // unchanged.
        points = points.Where(ZeroLengthFilter).ToList();

        int index = 0;
        while (index < points.Count)
        {
            // Точки, лежащие ближе допуска к текущей точке (включая её саму).
            List<XYZ> closePoints = points.Where(p => p.DistanceTo(points[index]) < tolerance).ToList();

            // A count of 1 means only the anchor matched, so it stays and the scan advances.
            if (closePoints.Count > 1)
            {
                // Removes the anchor from the cluster so it survives; each other point is taken
                // out at its last place, so a repeated anchor keeps its first place at index.
                closePoints.Remove(points[index]);

                for (int j = 0; j < closePoints.Count; j++)
                    points.RemoveAt(points.LastIndexOf(closePoints[j]));
            }
            else
                index++;
        }

        return points;
    }

    /// <summary>
    /// Removes exact duplicates by turning each point into text, keeping the distinct strings and
    /// parsing them back with the invariant culture. Equality here means identical text, not
    /// closeness within a tolerance. An empty input returns an empty list.
    /// </summary>
    public static List<XYZ> ParsePointStrings(IList<XYZ> points)
    {
        if (!points.Any())
            return new List<XYZ>();

        points = points.Where(NonZeroLengthFilter).ToList();

        // AsOrdered keeps the strings, and so the points, in the input order.
        List<string> pointStrings = points.AsParallel().AsOrdered().Select(PointToStringSelector).ToList();
        pointStrings = pointStrings.Distinct().Select(StringTrimmer).Select(StringTrailingTrimmer).ToList();

        List<XYZ> parsedPoints = new List<XYZ>();

        foreach (string pointString in pointStrings)
        {
            // Each string must split into at least three parts, read as X, Y and Z; fewer parts
            // raise an index exception and text that is not a number makes double.Parse throw.
            List<string> coordinates = pointString.Split(new string[] { CoordinateSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();

            double x = double.Parse(coordinates[0], CultureInfo.InvariantCulture);
            double y = double.Parse(coordinates[1], CultureInfo.InvariantCulture);
            double z = double.Parse(coordinates[2], CultureInfo.InvariantCulture);

            parsedPoints.Add(new XYZ(x, y, z));
        }

        return parsedPoints;
    }

    public static List<XYZ> NormalizePoints(List<XYZ> points, double tolerance)
    {
        points = ParsePointStrings(points);
        points = ThinPointsByDistance(points, tolerance);

        return points;
    }

    /// <summary>
    /// ComputeDerivatives returns a Transform whose BasisX is the first derivative at the
    /// parameter, and Normalize turns it into the unit tangent.
    /// </summary>
    public static XYZ GetCurveTangentAt(double parameter, Curve curve, bool isNormalized)
    {
        Transform derivatives = curve.ComputeDerivatives(parameter, isNormalized);
        return derivatives.BasisX.Normalize();
    }

    public static XYZ GetCurveTangentAtPoint(XYZ point, Curve curve, bool isNormalized)
    {
        // Projection finds the parameter of the curve point nearest the given point, and the
        // tangent is taken there.
        IntersectionResult projection = curve.Project(point);
        Transform derivatives = curve.ComputeDerivatives(projection.Parameter, isNormalized);
        return derivatives.BasisX.Normalize();
    }

    /// <summary>
    /// When Tessellate returns two points, the segment is crossed with a helper axis. Otherwise the
    /// chord is crossed with the vector to each interior point until the result is nonzero, which
    /// gives the normal of the curve's plane.
    /// </summary>
    public static XYZ GetCurveNormal(Curve curve)
    {
        List<XYZ> tessellated = curve.Tessellate().ToList();
        int count = tessellated.Count;
        XYZ direction = tessellated.Last() - tessellated.First();
        XYZ normal = null;

        if (count.Equals(2))
        {
            // Для отрезка берётся вспомогательное направление, не параллельное ему.
            XYZ reference = Math.Abs(direction.X) + Math.Abs(direction.Y) > 1e-09 ? XYZ.BasisZ : XYZ.BasisY;
            normal = direction.CrossProduct(reference).Normalize();
        }
        else
        {
            for (int index = 1; index < count - 1; index++)
            {
                XYZ toPoint = tessellated[index] - tessellated.First();
                normal = direction.CrossProduct(toPoint);

                if (!normal.IsZeroLength())
                {
                    normal = normal.Normalize();
                    break;
                }
            }
        }

        return normal;
    }

    #region Методы относительно CurveLoop

    /// <summary>
    /// Works lazily, removing curves from the caller's list at each step, so the list must be
    /// mutable; it is empty once the sequence has been fully enumerated.
    /// </summary>
    public static IEnumerable<CurveLoop> ConnectCurvesIntoLoops(IList<Curve> curves, bool isReversed, double? tolerance)
    {
        if (curves is null || !curves.Any())
            yield break;

        while (curves.Any())
        {
            // Each chain is seeded with the first remaining curve and grown until nothing attaches.
            List<Curve> firstCurveLoopedCurves = new List<Curve> { curves[0] };
            curves.RemoveAt(0);

            // Each successful call attaches one curve, so repeating until false grows the chain at
            // both ends. Curves that never touch it remain for later chains.
            while (TryGetCurveLoop(curves, firstCurveLoopedCurves, isReversed, tolerance == null ? Tolerance : (double)tolerance))
            {
            }

            Curve firstTiedCurve = firstCurveLoopedCurves.FirstOrDefault();
            Curve lastTiedCurve = firstCurveLoopedCurves.LastOrDefault();

            yield return new CurveLoop().Establish_By_SortedCurves(firstTiedCurve, lastTiedCurve, firstCurveLoopedCurves);

        }
    }

    /// <summary>
    /// Attaches the first remaining curve that meets an open end of the chain: one whose start
    /// touches the chain end is appended, and one whose end touches the chain start is prepended.
    /// With isReversed set, a curve touching with its other end is reversed first. The method
    /// returns after a single change, so the caller re-reads the first and last curves and removal
    /// inside the loop never skips an index.
    /// </summary>
    private static bool TryGetCurveLoop(IList<Curve> sourceMixedCurves, IList<Curve> firstCurveLoopedCurves, bool isReversed, double tolerance)
    {
        if (firstCurveLoopedCurves is null || firstCurveLoopedCurves.Any() is false)
            return false;

        var firstTiedCurve = firstCurveLoopedCurves.FirstOrDefault();
        var lastTiedCurve = firstCurveLoopedCurves.LastOrDefault();

        for (int i = 0; i < sourceMixedCurves.Count; i++)
        {
            Curve sourceCurve = sourceMixedCurves[i];

            double dst = lastTiedCurve.GetEndPoint(1).DistanceTo(sourceCurve.GetEndPoint(0));
            if (dst < tolerance)
            {
                firstCurveLoopedCurves.Add(sourceCurve); 
                sourceMixedCurves.Remove(sourceCurve);
                return true;
            }

            dst = firstTiedCurve.GetEndPoint(0).DistanceTo(sourceCurve.GetEndPoint(1));
            if (dst < tolerance)
            {
                firstCurveLoopedCurves.Insert(0,sourceCurve);
                sourceMixedCurves.Remove(sourceCurve);
                return true;
            }

            if (isReversed)
            {
                // When both starts touch, reversing the curve moves its start to its end, which
                // then meets the chain start, so the curve goes in front.
                dst = firstTiedCurve.GetEndPoint(0).DistanceTo(sourceCurve.GetEndPoint(0));
                if (dst < tolerance)
                {
                    firstCurveLoopedCurves.Insert(0, sourceCurve.CreateReversed());
                    sourceMixedCurves.Remove(sourceCurve);
                    return true;
                }

                dst = lastTiedCurve.GetEndPoint(1).DistanceTo(sourceCurve.GetEndPoint(1));
                if (dst < tolerance)
                {
                    firstCurveLoopedCurves.Add(sourceCurve.CreateReversed());
                    sourceMixedCurves.Remove(sourceCurve);
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Keeps the nearest projection over all curves. With withNormalization set, distance receives
    /// the length along the loop from its start to the projected point; otherwise it stays 0.
    /// </summary>
    public static (IntersectionResult Intersect, Curve Curve) ProjectPointOnLoop(this CurveLoop source, XYZ point, bool withNormalization, out double distance)

    {
        distance = 0;

        #region Список результатов проецирований

        List<(IntersectionResult Intersect, Curve Curve, int curIndex)> withCurIndex = new List<(IntersectionResult Intersect, Curve Curve, int curIndex)>();

        int curIndex = 0;
        foreach (var c in source)
        {
            IntersectionResult intersectionRes = c.Project(point);

            if (!(intersectionRes is null))
                withCurIndex.Add((intersectionRes, c, curIndex));
            curIndex += 1;                
        }

        // OrderBy is stable, so among equally near curves the earliest one in the loop wins. An
        // empty list gives a default tuple whose Intersect is null.
        var res = 
            withCurIndex.OrderBy(x => x.Intersect.Distance)
            .FirstOrDefault(); // Из всех результатов отфильтровать тот, что самый ближайший.

        #endregion

        // При неудаче возвращает пустые результаты.
        if (res.Intersect is null)
            return (null, null);

        IntersectionResult projectedinsectRes = res.Intersect;
        Curve targetCurve = res.Curve;
        int targetCurIndex = res.curIndex;

        if (withNormalization)
        {

            #region Нормализация

            double summaryLengthBeforTargetCurve = 0;
            int Cur_index = 0;

            foreach (Curve curve in source) // IEnumerable - последовательный перебор
            {
                if (Cur_index >= targetCurIndex) break;
                summaryLengthBeforTargetCurve += curve.Length;
                Cur_index++;

            }

            try
            {
                double targetCurveStart = targetCurve.GetEndParameter(0);
                double targetCurveEnd = targetCurve.GetEndParameter(1);
                double projectedParam = projectedinsectRes.Parameter;
                double targetCurveParamLen = targetCurveEnd - targetCurveStart;

                if (Math.Abs(targetCurveParamLen) > UnitConstants.Epsilon)
                {
                    // The fraction of the parameter span is clamped to 0..1. Example: with curves
                    // of length 3 and 5, a projection at 40% of the second curve gives 3 + 5 × 0.4
                    // = 5.
                    double normalizedParam = (projectedParam - targetCurveStart) / targetCurveParamLen;

                    normalizedParam = Math.Max(0, Math.Min(1, normalizedParam));

                    distance = summaryLengthBeforTargetCurve + targetCurve.Length * normalizedParam;
                }
                else
                {
                    throw new InvalidOperationException($@"Бестелесная кривая, не может дать результат проекционной нормализации.");
                }
            }
            catch
            {
                // метод с приближением кривой ломанной линией 
                List<XYZ> parPointOnTargCur = targetCurve.Tessellate().ToList();

                // Reached on a zero parameter span or on any exception above. The curve is walked
                // as a polyline, adding whole segment lengths until the segment that holds the
                // projected point, within ten times Epsilon, where only the part up to that point
                // is added.
                double extrToProjRes = 0;

                if (parPointOnTargCur.Count >= 2)
                {
                    int o = 0;

                    while (o < parPointOnTargCur.Count - 1)
                    {
                        XYZ startP = parPointOnTargCur[o];
                        XYZ endP = parPointOnTargCur[o + 1];

                        var intersec = Line.CreateBound(startP, endP).Project(projectedinsectRes.XYZPoint);
                        if (!(intersec is null) && intersec.Distance < UnitConstants.Epsilon * 10)
                        {
                            extrToProjRes += startP.DistanceTo(intersec.XYZPoint);
                            break;

                        }
                        else
                            extrToProjRes += startP.DistanceTo(endP);

                        o += 1;
                    }
                }

                distance = summaryLengthBeforTargetCurve + extrToProjRes;
            }

            #endregion

        }


        return (projectedinsectRes, targetCurve);

    }

    /// <summary>
    /// When isNormalized is set, the fraction is clamped to 0..1 and turned into a length first.
    /// sourceCurve receives the member curve that holds the point.
    /// </summary>
    public static XYZ GetPointAtLoopLength(this CurveLoop source, double parameter, bool isNormalized, out Curve sourceCurve)
    {
        sourceCurve = null;

        if (isNormalized)
        {
            parameter = Math.Max(0, Math.Min(1, parameter));

            parameter = EvaluateByRealNumber(source, parameter);
        }

        return EvaluateInCurveLoop(source, parameter, out sourceCurve);
    }

    /// <summary>
    /// Converts a length into a fraction of the loop length, clamped to 0..1, and a loop shorter
    /// than Epsilon gives 0. Example: with length 10, parameter 4 gives 0.4 and 12 gives 1.
    /// </summary>
    public static double GetNormalizedParameter(this CurveLoop source, double parameter)
    {

        double lenOfCurveloop = source.GetExactLength();

        if (lenOfCurveloop < UnitConstants.Epsilon)
            return 0;

        if (parameter <= 0)
            return 0;

        if (Math.Abs(parameter - lenOfCurveloop) < UnitConstants.Epsilon || parameter > lenOfCurveloop)
            return 1;

        return parameter / lenOfCurveloop;
    }

    /// <summary>
    /// Multiplies the fraction by the loop length, snapping values near 0 to 0 and values at, near
    /// or beyond the end to the exact total, so EvaluateInCurveLoop takes one of its end branches.
    /// </summary>
    private static double EvaluateByRealNumber(this CurveLoop source, double n)
    {
        double lenOfCurveloop = source.GetExactLength();
        double normalized;

        if (Math.Abs(n) < UnitConstants.Epsilon)
            normalized = 0;
        else if (Math.Abs(n - 1) < UnitConstants.Epsilon)
            normalized = lenOfCurveloop;
        else
        {
            normalized = n * lenOfCurveloop;

            if (normalized > lenOfCurveloop || Math.Abs(lenOfCurveloop - normalized) < UnitConstants.Epsilon)
                normalized = lenOfCurveloop;
        }

        return normalized;
    }

    /// <summary>
    /// Lengths at or beyond the ends give the first curve's start or the last curve's end. Any
    /// other length selects the curve whose cumulative end reaches it and evaluates that curve at
    /// the remaining length divided by its own length.
    /// </summary>
    private static XYZ EvaluateInCurveLoop(this CurveLoop source, double parameter, out Curve sourceCurve)
    {
        sourceCurve = null;

        double summaryLength = source.GetExactLength();

        // Учёт крайних значений параметра. 
        double normalized = 0;
        XYZ evaluatedPoint;            

        if(parameter <= 0 )
        {
            sourceCurve = source.FirstOrDefault();
            normalized = 0;
            evaluatedPoint = sourceCurve.GetEndPoint(0);
        }
        else if( parameter >= summaryLength)
        {
            sourceCurve = source.LastOrDefault();
            normalized = 1;
            evaluatedPoint = sourceCurve.GetEndPoint(1);
        }
        else
        {
            // суммарная длина перебранных кривых CurveLoop
            double summaryTemp = 0;

            foreach (Curve curve in source)
            {
                summaryTemp += curve.Length;

                // Both sides are rounded to six decimals, so a length at a joint selects the
                // earlier curve. Example: with lengths 3 and 5 and parameter 4, 3 < 4, then 8 ≥ 4
                // picks the second curve, and summaryTemp is set back to 3.
                if (Math.Round(summaryTemp, 6) >= Math.Round(parameter, 6))
                {
                    summaryTemp -= curve.Length;
                    sourceCurve = curve;
                    break;
                }
            }

            // Возможно, что длина кривой крайне мала.
            if (sourceCurve is null)
            {
                evaluatedPoint = null;
            }
            else
            {
                // In the example this is 4 - 3 = 1, so normalized is 1 / 5 = 0.2.
                double paramOnCurve = parameter - summaryTemp;

                normalized = paramOnCurve / sourceCurve.Length;

                // Values above 1, or equal to 1 at six decimals, become exactly 1 before Evaluate.
                if (normalized > 1)                    
                    normalized = 1;                    
                else if (Math.Round(normalized, 6).Equals(1))
                {
                    normalized = 1;
                }

                var evaluateRes = sourceCurve.Evaluate(normalized, true);

                evaluatedPoint = evaluateRes;
            }
        }

        return evaluatedPoint;
    }   
}
