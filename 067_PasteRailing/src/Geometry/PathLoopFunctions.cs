/*
 * Chains wall-hosted path fragments into longer path loops and then puts the finished loops in
 * order. GrowingRight and GrowingLeft each extend a PathLoop by one matching Fragment on its end1
 * or end0 side and take that fragment out of the shared list. Both use IsBadCrossLoop to stop when
 * the new endpoint would land on a point the loop already passed. The end0 and end1 lists collect
 * the loop's endpoints, with the newest one last. ReorientationPathLoops sequences loops greedily
 * by those last endpoints and flips a loop when its far end lies closer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteRailing.MainLogic;

namespace PasteRailing.Geometry;

internal static class PathLoopFunctions
{
    /// <summary>
    /// Builds the order greedily: starting with the first loop, each step scans the rest and takes
    /// the one whose end0 tip or end1 tip lies nearest the current loop's end1 tip. Lists of fewer
    /// than five loops come back untouched.
    /// </summary>
    public static List<PathLoop> ReorientationPathLoops(List<PathLoop> pathLoops)
    {
        if (pathLoops.Count < 5)
            return pathLoops;

        var remaining = new List<PathLoop>(pathLoops);
        var returnPl = new List<PathLoop>();

        // Caps the iterations at five times the loop count; each pass removes one loop, so the
        // list empties well before the cap is reached.
        var c = remaining.Count * 5;
        var current = remaining.First();
        returnPl.Add(current);
        remaining.Remove(current);

        while (remaining.Count != 0 && (uint)c-- > 0)
        {
            // Only distances under 1000 count; if every candidate is farther away, the first
            // remaining loop is taken unflipped because course stays true.
            var min_dist = 1000d;
            var nearest = remaining.First();
            var course = true;

            remaining.ForEach(delegate(PathLoop trp)
            {
                double num = current.end1.Last().DistanceTo(trp.end0.Last());
                if (num < min_dist)
                {
                    nearest = trp;
                    course = true;
                    min_dist = num;
                }

                // Example: with the current end1 tip at the origin, a loop whose end0 tip is 5
                // away and end1 tip 2 away ends with course false, so it is flipped below.
                num = current.end1.Last().DistanceTo(trp.end1.Last());
                if (num < min_dist)
                {
                    nearest = trp;
                    course = false;
                    min_dist = num;
                }
            });

            if (course)
            {
                returnPl.Add(nearest);
                current = nearest;
            }
            else
            {
                // Flipping reverses both the curve order and each curve's direction, so the
                // CurveLoop stays contiguous from its new start. It swaps end0 with end1 and
                // reverses hosts so both stay aligned with the curves.
                var curveLoop = new CurveLoop();
                foreach (Curve item2 in Enumerable.Reverse(nearest.path).ToList())
                    curveLoop.Append(item2.CreateReversed());
                var item = new PathLoop(curveLoop, nearest.hosts, nearest.end1, nearest.end0);
                item.hosts.Reverse();
                current = item;

                returnPl.Add(item);
            }

            remaining.Remove(nearest);
        }

        return returnPl;
    }

    /// <summary>
    /// Reports whether newEndPoint repeats an earlier endpoint in either end list, comparing X and
    /// Y within 0.02 each and ignoring Z. Only the first match in a list decides: matching the last
    /// entry (the current tip) is no crossing, and any earlier entry is a crossing. Example: with
    /// end0 = [A, B], a point 0.01 from B in X and Y gives false, and the same offset from A gives
    /// true.
    /// </summary>
    public static bool IsBadCrossLoop(XYZ newEndPoint, ref PathLoop pathLoop)
    {
        bool IsCrossing(List<XYZ> end)
        {
            int num = 0;
            while (num < end.Count)
            {
                if (Math.Abs(end[num].X - newEndPoint.X) < 0.02)
                {
                    if (Math.Abs(end[num].Y - newEndPoint.Y) < 0.02)
                    {
                        if (num == end.Count - 1)
                            return false;
                        return true;
                    }
                }

                num++;
            }

            return false;
        }

        bool crossing = IsCrossing(pathLoop.end0);
        if (!crossing)
            crossing = IsCrossing(pathLoop.end1);

        return crossing;
    }

    public static bool isSingleHost(PathLoop p, Fragment c)
    {
        // An empty hosts list gives a zero-sized set, so the && stops before hosts[0] is read.
        if (p.hosts.ToHashSet().Count == 1 && p.hosts[0] == c.wallId)
            return true;

        return false;
    }

    public static bool GrowingRight(ref PathLoop pathLoop, ref List<Fragment> fragments)
    {
        // Lambdas cannot capture a ref parameter, so the loop is copied to a local for the filters
        // below.
        var loop = pathLoop;
        bool flag = false;
        // Candidates are fragments with an end1 point within 0.02 of any loop end1 point that
        // either have an at value perpendicular to the loop's or sit on the loop's last host.
        // ToList takes a snapshot, so removing from fragments inside the loop does not disturb the
        // iteration.
        List<Fragment> list = fragments.Where((Fragment i) =>
                i.end1.Any((XYZ finite) => loop.end1.Any((XYZ point) => point.DistanceTo(finite) < 0.02)) &&
                (i.path.at.IsPerpendicularTo(loop.path.at) || i.wallId == loop.hosts.Last()))
            .ToList();

        if (list.Count > 0)
        {
            foreach (Fragment item in list)
            {
                // An exception from the check or the append skips this candidate and moves on to
                // the next.
                try
                {
                    // A crossing abandons growth at once, without trying the other candidates.
                    if (IsBadCrossLoop(item.end1, ref pathLoop))
                        return false;

                    int num = pathLoop.path.Count();
                    // The end point and the host are recorded only once the path has grown, so a
                    // candidate that fails or is skipped leaves the lists as they were.
                    pathLoop.path.Append(item.path);
                    // An unchanged curve count means the append added nothing, so the candidate is
                    // skipped.
                    bool isGrown = num != pathLoop.path.Count();
                    if (!isGrown)
                        continue;

                    pathLoop.end1.Add(item.end1);
                    pathLoop.hosts.Add(item.wallId);
                    fragments.Remove(item);
                    flag = true;
                    // Only one fragment is attached per call.
                    break;
                }
                catch
                {
                }
            }
        }

        if (flag)
            return flag;

        // Second pass, used only when the first attached nothing: fragments whose end0 touches the
        // loop's end1 points are appended reversed, and their end0 becomes the new tip.
        List<Fragment> list2 = fragments.Where((Fragment i) =>
                i.end0.Any((XYZ finite) => loop.end1.Any((XYZ point) => point.DistanceTo(finite) < 0.02)) &&
                (i.path.at.IsPerpendicularTo(loop.path.at) || i.wallId == loop.hosts.Last()))
            .ToList();

        if (list2.Count > 0)
        {
            foreach (Fragment item2 in list2)
            {
                Curve curve = item2.path.CreateReversed();
                try
                {
                    if (IsBadCrossLoop(item2.end0, ref pathLoop))
                        return false;

                    int num2 = pathLoop.path.Count();
                    pathLoop.path.Append(curve);
                    bool isGrown = num2 != pathLoop.path.Count();
                    if (!isGrown)
                        continue;

                    pathLoop.end1.Add(item2.end0);
                    pathLoop.hosts.Add(item2.wallId);
                    fragments.Remove(item2);
                    flag = true;
                    break;
                }
                catch
                {
                }
            }
        }

        return flag;
    }

    /// <summary>
    /// Works like GrowingRight but on the end0 side: a matching fragment is prepended, its wallId
    /// goes to the front of hosts, and its endpoint is added to end0 as the new tip.
    /// </summary>
    public static bool GrowingLeft(ref PathLoop pathLoop, ref List<Fragment> fragments)
    {
        var loop = pathLoop;
        bool flag = false;
        List<Fragment> list = fragments.Where((Fragment i) =>
                i.end0.Any((XYZ finite) => loop.end0.Any((XYZ point) => point.DistanceTo(finite) < 0.02)) &&
                (i.path.at.IsPerpendicularTo(loop.path.at) || i.wallId == loop.hosts.First()))
            .ToList();

        if (list.Count > 0)
        {
            foreach (Fragment item in list)
            {
                try
                {
                    if (IsBadCrossLoop(item.end0, ref pathLoop))
                        return false;

                    int num = pathLoop.path.Count();
                    // CurveLoop has no prepend, so a new loop is built with the fragment first and
                    // the existing curves after it. pathLoop.path is replaced only if every append
                    // succeeds.
                    CurveLoop curveLoop = new CurveLoop();
                    curveLoop.Append(item.path);
                    IEnumerator<Curve> enumerator = pathLoop.path.GetEnumerator();
                    while (enumerator.MoveNext())
                        curveLoop.Append(enumerator.Current);

                    pathLoop.path = curveLoop;
                    bool isGrown = num != pathLoop.path.Count();
                    pathLoop.hosts.Insert(0, item.wallId);
                    pathLoop.end0.Add(item.end0);
                    if (!isGrown)
                        continue;

                    fragments.Remove(item);
                    
                    flag = true;
                    break;
                }
                catch
                {
                }
            }
        }

        if (flag)
            return flag;

        // Second pass, used only when the first attached nothing: fragments whose end1 touches the
        // loop's end0 points are prepended in reversed form.
        List<Fragment> list2 = fragments.Where((Fragment i) =>
                i.end1.Any((XYZ finite) => loop.end0.Any((XYZ point) => point.DistanceTo(finite) < 0.02)) &&
                (i.path.at.IsPerpendicularTo(loop.path.at) || i.wallId == loop.hosts.First()))
            .ToList();
        if (list2.Count > 0)
        {
            foreach (Fragment item2 in list2)
            {
                Curve curve = item2.path.CreateReversed();
                try
                {
                    if (IsBadCrossLoop(item2.end1, ref pathLoop))
                        return false;

                    int num2 = pathLoop.path.Count();
                    CurveLoop curveLoop2 = new CurveLoop();
                    curveLoop2.Append(curve);
                    IEnumerator<Curve> enumerator2 = pathLoop.path.GetEnumerator();
                    while (enumerator2.MoveNext())
                        curveLoop2.Append(enumerator2.Current);
                    
                    pathLoop.path = curveLoop2;
                    bool isGrown = num2 != pathLoop.path.Count();
                    pathLoop.hosts.Insert(0, item2.wallId);
                    pathLoop.end0.Add(item2.end1);
                    if (!isGrown)
                        continue;
                    
                    fragments.Remove(item2);
                    
                    flag = true;
                    break;
                }
                catch
                {
                }
            }
        }

        // True only when one fragment was attached; false leaves fragments unchanged.
        return flag;
    }
}
