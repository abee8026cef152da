/*
 * Stitches path loops and single wall fragments into longer chains by matching end points,
 * comparing only X and Y. JoinLoops orders a list of PathLoop values greedily, choosing each next
 * loop by the smallest endpoint gap to the loop added last and reversing it when the join is head
 * to head. ContainsPoint supplies the end-point test with a 0.001 tolerance. ExtendLoopEnd1 and
 * ExtendLoopEnd0 grow one loop by a single fragment at its tail or head. They remove that fragment
 * from the caller's list and return true only when a fragment was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteRailing.MainLogic;

internal static class LoopJoiner
{
    /// <summary>
    /// Returns the input list itself when it holds fewer than two loops. Otherwise it builds a new
    /// list starting with the first loop and adds one loop per pass, each chosen against result,
    /// the loop added last.
    /// </summary>
    public static List<PathLoop> JoinLoops(List<PathLoop> a)
    {
        if (a.Count < 2)
        {
            return a;
        }
        List<PathLoop> remaining = new List<PathLoop>(a);
        List<PathLoop> joined = new List<PathLoop>();
        PathLoop result = remaining.First();
        remaining.Remove(result);
        joined.Add(result);
        // Each pass removes exactly one candidate, so the loop ends once remaining is empty; with
        // 3 loops, remaining holds 2, attempts is 4 and two passes run.
        int attempts = remaining.Count * 2;
        while (remaining.Count != 0 && attempts-- != 0)
        {
            double bestLength = double.MaxValue;
            // If no loop matches, the first remaining loop is taken unchanged and unmatched stays
            // true.
            PathLoop candidate = remaining.First();
            bool unmatched = true;
            remaining.ForEach(delegate (PathLoop loop)
            {
                PathLoop current = loop;
                // A loop whose first end0 point appears among result's end points meets result
                // head to head, so it must be reversed; unmatched = false marks that.
                bool startMatches = ContainsPoint(current.end0[0], ref result);
                if (startMatches)
                {
                    // The gap is measured between the start of the loop's last curve and the start
                    // of result's first curve, and the smallest gap wins.
                    XYZ gap = current.path.ElementAt(current.path.Count() - 1).GetEndPoint(0).Subtract(result.path.ElementAt(0)
                        .GetEndPoint(0));
                    double length = gap.GetLength();
                    bool shorter = length < bestLength;
                    if (shorter)
                    {
                        bestLength = length;
                        candidate = current;
                        unmatched = false;
                    }
                }
                else
                {
                    // Otherwise the loop's last end1 point is tested, and a hit keeps the loop's
                    // direction.
                    bool endMatches = ContainsPoint(current.end1[current.end1.Count - 1], ref result);
                    if (endMatches)
                    {
                        XYZ gap = current.path.ElementAt(0).GetEndPoint(0)
                            .Subtract(result.path.ElementAt(result.path.Count() - 1).GetEndPoint(0));
                        double length = gap.GetLength();
                        bool shorter = length < bestLength;
                        if (shorter)
                        {
                            bestLength = length;
                            candidate = current;
                            unmatched = true;
                        }
                    }
                }
            });
            // candidate and unmatched are always set together, so the flag belongs to whichever
            // loop won the last shorter comparison.
            bool mustReverse = !unmatched;
            if (mustReverse)
            {
                // Reverses both the curve order and each curve's direction, and swaps end0 and
                // end1 so the ends follow the new direction.
                List<Curve> reversedCurves = candidate.path.Reverse().ToList();
                CurveLoop reversedLoop = new CurveLoop();
                foreach (Curve curve in reversedCurves)
                {
                    reversedLoop.Append(curve.CreateReversed());
                }
                PathLoop reversedPath = new PathLoop(reversedLoop, candidate.hosts, candidate.end1, candidate.end0);
                // Host order is reversed in place on the list handed to the new PathLoop, so it
                // matches the reversed curves.
                reversedPath.hosts.Reverse();
                joined.Add(reversedPath);
                result = reversedPath;
            }
            else
            {
                joined.Add(candidate);
                result = candidate;
            }
            remaining.Remove(candidate);
        }
        return joined;
    }

    /// <summary>
    /// Checks end0 first, then end1, and a match found only at the last entry of a list counts as
    /// no match for that list. For example, with end0 = [p, q] and a within 0.001 of q in X and Y
    /// only, end0 gives false and end1 decides.
    /// </summary>
    public static bool ContainsPoint(XYZ a, ref PathLoop x)
    {
        bool flag = false;
        flag = ContainsInnerPoint(x.end0);
        bool flag2 = flag;
        if (flag2)
        {
            return flag;
        }
        flag = ContainsInnerPoint(x.end1);
        return flag;

        bool ContainsInnerPoint(List<XYZ> points)
        {
            int index = 0;
            while (index < points.Count)
            {
                // Z is not compared, so points stacked at different heights count as the same
                // point.
                bool sameX = Math.Abs(points[index].X - a.X) < 0.001;
                if (sameX)
                {
                    bool sameY = Math.Abs(points[index].Y - a.Y) < 0.001;
                    if (sameY)
                    {
                        bool isLast = index == points.Count - 1;
                        return !isLast;
                    }
                }
                index++;
            }

            return false;
        }
    }

    public static bool IsOnlyWall(PathLoop a, Fragment x)
    {
        // True only when every host is the fragment's wall; an empty host list gives a set count
        // of 0, so hosts[0] is never read.
        bool flag = a.hosts.ToHashSet().Count == 1 && a.hosts[0] == x.wallId;
        bool result;
        if (flag)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Tries to add one fragment on the loop's end1 side. Fragments whose end0 satisfies loop.End
    /// are appended as they are, and only if none is added are fragments whose end1 satisfies it
    /// appended reversed. Returns false at once when a fragment's far end already lies on the loop,
    /// even if other fragments remain.
    /// </summary>
    public static bool ExtendLoopEnd1(ref PathLoop a, ref List<Fragment> x)
    {
        bool extended = false;
        // A ref parameter cannot be captured by a lambda, so the loop is first copied into a
        // local.
        PathLoop loop = a;
        List<Fragment> forwardFragments = x.Where(delegate (Fragment fragment)
        {
            bool touches = loop.End(fragment.end0);
            return touches;
        }).ToList();
        bool hasForward = forwardFragments.Count != 0;
        bool result;
        if (hasForward)
        {
            foreach (Fragment fragment in forwardFragments)
            {
                try
                {
                    // A far end that is already on the loop would close it, so extension stops
                    // here.
                    bool closes = ContainsPoint(fragment.end1, ref a);
                    if (closes)
                    {
                        result = false;
                        return result;
                    }
                    int countBefore = a.path.Count();
                    // If Append throws, the host and end lists below are not touched and the next
                    // fragment is tried.
                    a.path.Append(fragment.path);
                    a.hosts.Add(fragment.wallId);
                    a.end1.Add(fragment.end1);
                    // Only a grown curve count removes the fragment from the caller's list and
                    // ends the search.
                    bool changed = countBefore != a.path.Count();
                    if (changed)
                    {
                        x.Remove(fragment);
                        extended = true;
                        break;
                    }
                }
                catch
                {
                }
            }
        }
        bool done = extended;
        if (done)
        {
            result = extended;
        }
        else
        {
            List<Fragment> backwardFragments = x.Where(delegate (Fragment fragment)
            {
                bool touches = loop.End(fragment.end1);
                return touches;
            }).ToList();
            bool hasBackward = backwardFragments.Count != 0;
            if (hasBackward)
            {
                foreach (Fragment fragment in backwardFragments)
                {
                    // Reversing makes the fragment's end1 its start, matching the loop end, so its
                    // end0 becomes the new far point recorded in end1.
                    Curve reversedPath = fragment.path.CreateReversed();
                    try
                    {
                        bool closes = ContainsPoint(fragment.end0, ref a);
                        if (closes)
                        {
                            result = false;
                            return result;
                        }
                        int countBefore = a.path.Count();
                        a.path.Append(reversedPath);
                        a.hosts.Add(fragment.wallId);
                        a.end1.Add(fragment.end0);
                        bool changed = countBefore != a.path.Count();
                        if (changed)
                        {
                            x.Remove(fragment);
                            extended = true;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            result = extended;
        }
        return result;
    }

    /// <summary>
    /// Mirrors ExtendLoopEnd1 for the start of the loop. Fragments whose end1 touches the loop are
    /// prepended as they are; otherwise, fragments whose end0 touches it are prepended reversed.
    /// </summary>
    public static bool ExtendLoopEnd0(ref PathLoop a, ref List<Fragment> x)
    {
        bool extended = false;
        PathLoop loop = a;
        List<Fragment> forwardFragments = x.Where(delegate (Fragment fragment)
        {
            bool touches = loop.End(fragment.end1);
            return touches;
        }).ToList();
        bool hasForward = forwardFragments.Count != 0;
        bool result;
        if (hasForward)
        {
            foreach (Fragment fragment in forwardFragments)
            {
                try
                {
                    bool closes = ContainsPoint(fragment.end0, ref a);
                    if (closes)
                    {
                        result = false;
                        return result;
                    }
                    int countBefore = a.path.Count();
                    IEnumerator<Curve> enumerator = a.path.GetEnumerator();
                    // CurveLoop only appends, so a new loop is built with the fragment first and
                    // the old curves copied after it. a.path is replaced only after every Append
                    // succeeds, so an Append that throws leaves a intact.
                    CurveLoop joinedLoop = new CurveLoop();
                    joinedLoop.Append(fragment.path);
                    enumerator.MoveNext();
                    joinedLoop.Append(enumerator.Current);
                    while (enumerator.MoveNext())
                    {
                        Curve current = enumerator.Current;
                        joinedLoop.Append(current);
                    }
                    a.path = joinedLoop;
                    // The wall goes to the front of hosts so host order follows the curves, while
                    // the fragment's far point is added at the end of end0.
                    a.hosts.Insert(0, fragment.wallId);
                    a.end0.Add(fragment.end0);
                    bool changed = countBefore != a.path.Count();
                    if (changed)
                    {
                        x.Remove(fragment);
                        extended = true;
                        break;
                    }
                }
                catch
                {
                }
            }
        }
        bool done = extended;
        if (done)
        {
            result = extended;
        }
        else
        {
            List<Fragment> backwardFragments = x.Where(delegate (Fragment fragment)
            {
                bool touches = loop.End(fragment.end0);
                return touches;
            }).ToList();
            bool hasBackward = backwardFragments.Count != 0;
            if (hasBackward)
            {
                foreach (Fragment fragment in backwardFragments)
                {
                    Curve reversedPath = fragment.path.CreateReversed();
                    try
                    {
                        bool closes = ContainsPoint(fragment.end1, ref a);
                        if (closes)
                        {
                            result = false;
                            return result;
                        }
                        int countBefore = a.path.Count();
                        IEnumerator<Curve> enumerator = a.path.GetEnumerator();
                        CurveLoop joinedLoop = new CurveLoop();
                        joinedLoop.Append(reversedPath);
                        enumerator.MoveNext();
                        joinedLoop.Append(enumerator.Current);
                        while (enumerator.MoveNext())
                        {
                            Curve current = enumerator.Current;
                            joinedLoop.Append(current);
                        }
                        a.path = joinedLoop;
                        a.hosts.Insert(0, fragment.wallId);
                        // After reversal the fragment's end1 is its far point, so end0 records
                        // that point.
                        a.end0.Add(fragment.end1);
                        bool changed = countBefore != a.path.Count();
                        if (changed)
                        {
                            x.Remove(fragment);
                            extended = true;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            result = extended;
        }
        return result;
    }
}
