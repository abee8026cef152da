/*
 * Orders loose curves into end-to-end chains, plus a helper that finds where a curve's end
 * tangents meet. EnumerateChains seeds each chain with the first remaining element and calls
 * TryJoinEnvCurves repeatedly. Each call moves at most one touching element from the pool onto the
 * front or back of the chain, and reverses it when needed so the chain runs in one direction.
 * Overloads apply the same four-way endpoint test to curve elements, draft states and plain
 * curves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using RevitWPFConnector.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal static class CurveJoiner
{
    /// <summary>
    /// Joining tolerance used when EnumerateChains gets null. A gap must be strictly smaller than
    /// this value to join.
    /// </summary>
    private static double defaultMinDistance = 0.001;

    /// <summary>
    /// Moves at most one element from source to result per call and returns whether one moved. A
    /// null or empty result returns false.
    /// </summary>
    /// <summary>
    /// Splits the elements into chains: each chain starts from the first element left and takes
    /// elements one at a time while one joins its ends (within minDistance, 0.001 when null).
    /// </summary>
    public static IEnumerable<IList<EnvCurveElement>> EnumerateChains(IList<EnvCurveElement> source, double? minDistance)
    {
        // Works on a copy, so the caller's list is untouched. Chains are produced lazily, one per
        // iteration.
        var rest = source.ToList();
        while (rest.Any())
        {
            IList<EnvCurveElement> chain = new List<EnvCurveElement> { rest[0] };
            rest.RemoveAt(0);
            // Each successful call removes one element from rest, so the empty loop ends once
            // nothing touches either end. Every element lands in exactly one chain.
            while (TryJoinEnvCurves(rest, chain, minDistance ?? defaultMinDistance))
            {
            }
            yield return chain;
        }
    }

    public static bool TryJoinEnvCurves(IList<EnvCurveElement> source, IList<EnvCurveElement> result, double minDistance)
    {
        if (!result?.Any() ?? true)
            return false;

        // Only the chain's outer ends matter: the start point of the first element and the end
        // point of the last.
        var startCurve = result.FirstOrDefault().OriginalCurve;
        var endCurve = result.LastOrDefault().OriginalCurve;
        for (int i = 0; i < source.Count; i++)
        {
            var element = source[i];
            // The four pairings are tried in this order and the first match wins. An element
            // meeting the chain start with its own start, or the chain end with its own end, is
            // reversed with SetNewCurve. Example: if the chain ends at (1,0,0) and an element runs
            // from (1,0,0.0005) to (2,0,0), the gap of 0.0005 is under 0.001, so the element is
            // appended unreversed.
            double dist = startCurve.GetEndPoint(0).DistanceTo(element.OriginalCurve.GetEndPoint(0));
            if (dist < minDistance)
            {
                element.SetNewCurve(element.OriginalCurve.CreateReversed());
                result.Insert(0, element);
                source.Remove(element);
                return true;
            }

            dist = startCurve.GetEndPoint(0).DistanceTo(element.OriginalCurve.GetEndPoint(1));
            if (dist < minDistance)
            {
                result.Insert(0, element);
                source.Remove(element);
                return true;
            }

            dist = endCurve.GetEndPoint(1).DistanceTo(element.OriginalCurve.GetEndPoint(0));
            if (dist < minDistance)
            {
                result.Add(element);
                source.Remove(element);
                return true;
            }

            dist = endCurve.GetEndPoint(1).DistanceTo(element.OriginalCurve.GetEndPoint(1));
            if (dist < minDistance)
            {
                element.SetNewCurve(element.OriginalCurve.CreateReversed());
                result.Add(element);
                source.Remove(element);
                return true;
            }
        }

        return false;
    }
    public static bool TryJoinEnvCurves(IList<CurveDraftState> source, IList<CurveDraftState> result, double minDistance)
    {
        // For draft states, an item spans from its thirdLine start to its fourthLine end when
        // fourthLine is set, otherwise to its thirdLine end. This holds both for the chain ends
        // and for each candidate, and reversal goes through CurveExtensions2.ReverseCurves.
        if (!result?.Any() ?? true)
            return false;

        var startCurve = result.FirstOrDefault().thirdLine;
        var endCurve = result.LastOrDefault().thirdLine;
        if (result?.LastOrDefault()?.fourthLine is not null)
        {
            endCurve = result?.LastOrDefault()?.fourthLine;
        }
        for (int i = 0; i < source.Count; i++)
        {
            var element = source[i];
            var start = ((Curve)element.thirdLine).GetEndPoint(0);
            var end = ((Curve)element.thirdLine).GetEndPoint(1);
            if (element?.fourthLine is not null)
            {
                end = element?.fourthLine is not null ? ((Curve)element.fourthLine).GetEndPoint(1) : null;
            }
            double dist = ((Curve)startCurve).GetEndPoint(0).DistanceTo(start);
            if (dist < minDistance)
            {
                CurveExtensions2.ReverseCurves(element);
                result.Insert(0, element);
                source.Remove(element);
                return true;
            }


            dist = ((Curve)startCurve).GetEndPoint(0).DistanceTo(end);
            if (dist < minDistance)
            {
                result.Insert(0, element);
                source.Remove(element);
                return true;
            }

            dist = ((Curve)endCurve).GetEndPoint(1).DistanceTo(start);
            if (dist < minDistance)
            {
                result.Add(element);
                source.Remove(element);
                return true;
            }

            dist = ((Curve)endCurve).GetEndPoint(1).DistanceTo(end);
            if (dist < minDistance)
            {
                CurveExtensions2.ReverseCurves(element);
                result.Add(element);
                source.Remove(element);
                return true;
            }
        }


        return false;
    }
    public static XYZ GetIntersectionPoint(this Curve curve)
    {

        // The first derivative at each end parameter is the tangent there. One unbound line runs
        // forward from the start and the other backward from the end. Example: a quarter circle
        // from (1,0,0) to (0,1,0) about the zero point has tangents (0,1,0) and (−1,0,0), so the
        // lines cross at (1,1,0). With no intersection the result is null.
        XYZ startOrient = curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX.Normalize();
        XYZ endOrient = curve.ComputeDerivatives(curve.GetEndParameter(1), false).BasisX.Normalize();
        Line unboundLine = Line.CreateUnbound(curve.GetEndPoint(0), startOrient);
        Line unboundLineOther = Line.CreateUnbound(curve.GetEndPoint(1), endOrient.Negate());

        XYZ firstLocation = CurveIntersector.GetIntersections(unboundLine, unboundLineOther).FirstOrDefault();
        return firstLocation;
    }


    private static bool GetNext(IList<Curve> source, IList<Curve> result, bool moveAnyway, double minDistance)
    {
        // This checks the direction-keeping pairings first. Start-to-start and end-to-end matches
        // count only when moveAnyway is set, and these insert a reversed copy instead of the
        // source curve.
        if (!result?.Any() ?? true)
            return false;

        var startCurve = result.FirstOrDefault();
        var endCurve = result.LastOrDefault();
        for (int i = 0; i < source.Count; i++)
        {
            var current = source[i];

            double dist = endCurve.GetEndPoint(1).DistanceTo(current.GetEndPoint(0));
            if (dist < minDistance)
            {
                result.Add(current);
                source.Remove(current);
                return true;
            }


            dist = startCurve.GetEndPoint(0).DistanceTo(current.GetEndPoint(1));
            if (dist < minDistance)
            {
                result.Insert(0, current);
                source.Remove(current);
                return true;
            }

            if (moveAnyway)
            {
                dist = startCurve.GetEndPoint(0).DistanceTo(current.GetEndPoint(0));
                if (dist < minDistance)
                {
                    result.Insert(0, current.CreateReversed());
                    source.Remove(current);
                    return true;
                }

                dist = endCurve.GetEndPoint(1).DistanceTo(current.GetEndPoint(1));
                if (dist < minDistance)
                {
                    result.Add(current.CreateReversed());
                    source.Remove(current);
                    return true;
                }
            }
        }

        return false;
    }

}
