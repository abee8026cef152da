using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static partial class CurveLoopBuilding
{
    /// <summary>
    /// The centroid frame of BuildOrientedBoundingLoop.
    /// </summary>
    private sealed partial class CentroidAngleContext
    {
        /// <summary>The plan distance of a point from the centroid.</summary>
        internal double nx(XYZ point) => new XYZ(point.X, point.Y, 0.0).DistanceTo(Centroid);

        /// <summary>A point turned by Angle about the centroid, in the XY plane.</summary>
        internal XYZ ui(XYZ point) => RotatePoint(point, Centroid, Angle);
    }

    /// <summary>
    /// The chains that ChainCurvesIntoLoops returns: each loop is grown from the first remaining
    /// curve by TryAppendConnectedCurve until no curve connects; chains that do not make a loop
    /// are skipped.
    /// </summary>
    private sealed class CurveLoopEnumerator : IEnumerable<CurveLoop>
    {
        public List<Curve> pi;

        public CurveLoopEnumerator(int state)
        {
        }

        public IEnumerator<CurveLoop> GetEnumerator()
        {
            List<Curve> remaining = pi.ToList();
            while (remaining.Any())
            {
                List<Curve> chain = new List<Curve> { remaining[0] };
                remaining.RemoveAt(0);
                while (TryAppendConnectedCurve(remaining, chain))
                {
                }
                CurveLoop loop = null;
                try
                {
                    loop = CurveLoop.Create(chain);
                }
                catch
                {
                }
                if (loop != null)
                {
                    yield return loop;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The bodies of the cached delegates of the loop helpers.
    /// </summary>
    private sealed partial class DelegateCache
    {
        /// <summary>A loop with its flattened copy, which SortCurveLoops gets.</summary>
        internal (CurveLoop, CurveLoop) ot(CurveLoop loop) => (loop, CurveSampling.FlattenLoop(loop, 0));

        /// <summary>The flattened copy of a pair.</summary>
        internal CurveLoop ot((CurveLoop, CurveLoop) pair) => pair.Item2;

        /// <summary>Whether a sorted group holds a loop.</summary>
        internal bool ot(IList<CurveLoop> group) => group.Any();

        internal double ov(XYZ point) => point.X;

        internal double ow(XYZ point) => point.Y;

        internal double ox(XYZ point) => point.X;

        internal double oy(XYZ point) => point.X;

        internal double oz(XYZ point) => point.Y;

        internal double pa(XYZ point) => point.Y;

        /// <summary>The sampled points of a loop.</summary>
        internal IEnumerable<XYZ> uk(CurveLoop loop) => loop.SelectMany(curve => curve.Tessellate());
    }

    /// <summary>
    /// The Z shift of CleanCurveLoop.
    /// </summary>
    private sealed partial class ShiftContext
    {
        /// <summary>The points of a curve, raised by Offset.</summary>
        internal IEnumerable<XYZ> pd(Curve curve) => curve.Tessellate().Select(point => new XYZ(point.X, point.Y, point.Z + Offset));
    }
}
