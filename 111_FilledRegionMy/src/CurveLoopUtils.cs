/*
 * Groups loose curves into CurveLoops and rebuilds a loop as straight segments. ToCurveLoops
 * starts a chain with the first curve still in its pool. It then calls TryAppendConnectedCurve
 * until no remaining curve touches either end of the chain. That call changes both of its lists,
 * moving one touching curve from the pool onto the chain's head or tail and reversing it when
 * needed. OffsetCurveLoop rebuilds a loop as lines through its rounded endpoints, drops points
 * that nearly repeat, and returns null when the result is not closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

/// <summary>
/// Curve 扩展方法
/// </summary>
internal static class CurveLoopUtils
{
    /// <summary>
    /// 曲线链合并
    /// </summary>
    public static IEnumerable<CurveLoop> ToCurveLoops(List<Curve> curves)
    {
        // ToList makes a new list, so the removals below never empty the caller's list.
        var list = curves.ToList();
        while (list.Any())
        {
            CurveLoop retVal = new CurveLoop();
            Curve firstCurve = list.First();

            list.Remove(firstCurve);
            var chain = new List<Curve> { firstCurve };

            // Each call attaches at most one curve and removes it from the pool, so this loop
            // keeps going until a full pass finds nothing and always ends.
            while (TryAppendConnectedCurve(list, chain))
            {
            }

            // The chain is already ordered head to tail, so the curves are appended in order; a
            // chain whose ends never meet yields an open loop.
            foreach (var curve in chain)
            {
                retVal.Append(curve);
            }

            // This is an iterator, so the copying and chaining happen only as the caller
            // enumerates.
            yield return retVal;
        }
    }

    /// <summary>
    /// Curve链追加
    /// </summary>
    public static bool TryAppendConnectedCurve(List<Curve> curves, List<Curve> chain)
    {
        // Curves are matched head-to-tail. A curve that runs the opposite way is reversed before it
        // joins the chain, by also comparing end with end and start with start.
        double distanceToAdd;
        var curveToStart = chain.First();
        var curveToEnd = chain.Last();

        //没有追加上的情况break
        var r2 = false;
        // The first curve in pool order that passes any of the four tests wins, and the tail test
        // runs before the head test for each curve.
        foreach (var v in curves)
        {
            distanceToAdd = curveToEnd.GetEndPoint(1).DistanceTo(v.GetEndPoint(0));
            if (distanceToAdd < 0.0001)
            {
                chain.Add(v);
                // Removing an item inside foreach breaks the enumerator on its next step, so the
                // break right after each removal is required.
                curves.Remove(v);
                r2 = true;
                break;
            }

            distanceToAdd = curveToStart.GetEndPoint(0).DistanceTo(v.GetEndPoint(1));
            if (distanceToAdd < 0.0001)
            {
                chain.Insert(0, v);
                curves.Remove(v);
                r2 = true;
                break;
            }

            distanceToAdd = curveToEnd.GetEndPoint(1).DistanceTo(v.GetEndPoint(1));
            if (distanceToAdd < 0.0001)
            {
                // CreateReversed gives a curve that starts where v ended, so it continues from the
                // chain's tail.
                chain.Add(v.CreateReversed());
                curves.Remove(v);
                r2 = true;
                break;
            }

            distanceToAdd = curveToStart.GetEndPoint(0).DistanceTo(v.GetEndPoint(0));
            if (distanceToAdd < 0.0001)
            {
                chain.Insert(0, v.CreateReversed());
                curves.Remove(v);
                r2 = true;
                break;
            }
        }
        return r2;
    }

    public static CurveLoop OffsetCurveLoop(CurveLoop curveLoop, double tolerance)
    {
        // Each curve gives both of its endpoints, so a closed loop of n curves yields 2n points,
        // with every shared corner listed twice.
        List<XYZ> xyzList = curveLoop.SelectMany(o => new[] { o.GetEndPoint(0), o.GetEndPoint(1) })
            .Select(o =>
            {
                o = o.Round(tolerance);
                return o;
            }).ToList();

        // i moves on only when the next point (wrapping to index 0) is far enough away. Otherwise
        // that point is removed and the check repeats. Example, for loop A→B→C→A: A,B,B,C,C,A
        // becomes A,B,C,C,A, then A,B,C,A. At the last index, A is compared with index 0 and index
        // 0 is removed, leaving B,C,A.
        for (int i = 0; i < xyzList.Count;)
        {
            var p = i.Equals(xyzList.Count - 1) ? 0 : i + 1;
            if (xyzList[i].DistanceTo(xyzList[p]) >= UnitConversion.Tolerance)
            {
                i += 1;
            }
            else
            {
                xyzList.RemoveAt(p);
            }
        }

        var retVal = new CurveLoop();
        for (int i = 0; i < xyzList.Count; i++)
        {
            // The last point pairs with the first, which closes the loop.
            var p = i.Equals(xyzList.Count - 1) ? 0 : i + 1;
            Curve r2;
            try
            {
                r2 = Line.CreateBound(xyzList[i], xyzList[p]);
                retVal.Append(r2);
            }
            catch
            {
            }
        }

        return !retVal.IsOpen() ? retVal : null;
    }
}
