/*
 * Groups loose curves into chains in which each curve's end point meets the next curve's start
 * point. ChainCurves indexes every curve's padded 3D bounds in an R-tree. It grows one chain at a
 * time, first from its tail and then from its head, using the tree only to narrow candidates and
 * Revit's IsAlmostEqualTo on endpoints to decide each join. When neither end can grow, the chain
 * is stored, closed or open, and a new one starts from a curve still unjoined, until every curve
 * sits in exactly one chain.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using Rectangle = RTree.Rectangle;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class CurveChainBuilder
{
    public IList<IList<Curve>> ChainCurves(IList<Curve> curves)
    {
        // A single curve yields no chain at all, not a one-curve chain.
        if (curves.Count < 2) return new List<IList<Curve>>();

        // Holds the original curve objects not yet placed. Tree candidates are filtered against
        // this set, so a curve joins at most once. Reversed copies never enter this set or the
        // tree.
        var unJoinedCurves = new HashSet<Curve>(curves);
        var cycles = new List<IList<Curve>>();
        var chain = new List<Curve>();
        IList<Curve> nextCurveCandidates;
        var startingCurve = unJoinedCurves.First();
        chain.Add(startingCurve);
        unJoinedCurves.Remove(chain.First());

        // Each curve's box spans its tessellated points widened by 0.1 on every axis, so the tiny
        // 0.003 box around a chain end still meets the box of any curve that has an endpoint
        // there.
        var rTree = BuildRTree(curves.ToList(), 0.1);

        while (unJoinedCurves.Count > 0)
        {
            var endPointRectangle = GetBoundingRectangle(new List<XYZ>
            {
                chain.Last().GetEndPoint(1)
            }, 0.003);

            Curve connectableCurve;
            nextCurveCandidates = rTree.Intersects(endPointRectangle)
                .Where(unJoinedCurves.Contains)
                .ToList();

            // At the tail, a curve starting at the chain's end is appended as it is; failing that,
            // one ending there is appended reversed. Among several matches the shortest by
            // ApproximateLength wins.
            connectableCurve = nextCurveCandidates
                .Where(c =>
                {
                    var endPoint = chain.Last().GetEndPoint(1);
                    var point = c.GetEndPoint(0);
                    return endPoint.IsAlmostEqualTo(point);
                })
                .OrderBy(e => e.ApproximateLength).FirstOrDefault();

            if (connectableCurve is not null)
            {
                chain.Add(connectableCurve);
                unJoinedCurves.Remove(connectableCurve);
                continue;
            }

            connectableCurve = nextCurveCandidates
                .Where(c =>
                {
                    var endPoint = chain.Last().GetEndPoint(1);
                    var point = c.GetEndPoint(1);
                    return endPoint.IsAlmostEqualTo(point);
                })
                .OrderBy(e => e.ApproximateLength).FirstOrDefault();

            if (connectableCurve is not null)
            {
                // For a chain ending at (1,0,0) and a candidate running from (1,1,0) to (1,0,0),
                // the reversed copy runs from (1,0,0) to (1,1,0) and becomes the new tail.
                chain.Add(connectableCurve.CreateReversed());
                unJoinedCurves.Remove(connectableCurve);
                continue;
            }

            // This is reached only when the tail cannot grow. The head is then extended,
            // preferring a curve that ends at the chain's start (inserted as it is) over one that
            // starts there (inserted reversed).
            var startPointRectangle = GetBoundingRectangle(new List<XYZ>
                {
                    chain.First().GetEndPoint(0)
                }, 0.003);

            nextCurveCandidates = rTree.Intersects(startPointRectangle)
                .Where(unJoinedCurves.Contains)
                .ToList();

            connectableCurve = nextCurveCandidates
                .Where(c =>
                {
                    var endPoint = chain.First().GetEndPoint(0);
                    var point = c.GetEndPoint(1);
                    return endPoint.IsAlmostEqualTo(point);
                })
                .OrderBy(e => e.ApproximateLength).FirstOrDefault();

            if (connectableCurve is not null)
            {
                chain.Insert(0, connectableCurve);
                unJoinedCurves.Remove(connectableCurve);
                continue;
            }

            connectableCurve = nextCurveCandidates
                .Where(c =>
                {
                    var endPoint = chain.First().GetEndPoint(0);
                    var point = c.GetEndPoint(0);
                    return endPoint.IsAlmostEqualTo(point);
                })
                .OrderBy(e => e.ApproximateLength).FirstOrDefault();

            if (connectableCurve is not null)
            {
                chain.Insert(0, connectableCurve.CreateReversed());
                unJoinedCurves.Remove(connectableCurve);
                continue;
            }

            // Neither end can be extended, so this chain is final and a new chain is seeded from
            // the next unjoined curve.
            cycles.Add(chain);
            chain = new List<Curve>();
            var newStartingCurve =
                unJoinedCurves.First();
            chain.Add(newStartingCurve);
            unJoinedCurves.Remove(newStartingCurve);
        }

        // The chain in progress when the set empties is added here, so two or more input curves
        // always give at least one chain.
        cycles.Add(chain);
        return cycles;
    }

    private static RTree<Curve> BuildRTree(IList<Curve> curves, double tolerance)
    {
        var rTree = new RTree<Curve>();
        foreach (var curve in curves)
        {
            var rect = GetBoundingRectangle(curve, tolerance);
            rTree.Add(rect, curve);
        }

        return rTree;
    }

    private static Rectangle GetBoundingRectangle(IList<XYZ> vertices, double tolerance)
    {
        var xMin = vertices.Min(v => v.X) - tolerance;
        var xMax = vertices.Max(v => v.X) + tolerance;
        var yMin = vertices.Min(v => v.Y) - tolerance;
        var yMax = vertices.Max(v => v.Y) + tolerance;
        var zMin = vertices.Min(v => v.Z) - tolerance;
        var zMax = vertices.Max(v => v.Z) + tolerance;

        return new Rectangle((float)xMin, (float)yMin, (float)xMax, (float)yMax, (float)zMin, (float)zMax);
    }

    private static Rectangle GetBoundingRectangle(Curve curve, double tolerance)
    {
        return GetBoundingRectangle(curve.Tessellate(), tolerance);
    }
}
