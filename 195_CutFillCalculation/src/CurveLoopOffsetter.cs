using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Clipper2Lib;

internal static partial class CurveLoopOffsetter
{
    /// <summary>
    /// The bodies of the cached delegates that OffsetCurveLoop builds its Clipper2 path with.
    /// </summary>
    private sealed partial class OffsetDelegateCache
    {
        /// <summary>The points of a curve, in order.</summary>
        internal IEnumerable<XYZ> ns(Curve curve) => curve.Tessellate();

        /// <summary>The key that makes equal points one.</summary>
        internal Triple<double, double, double> ns(XYZ point) =>
            new Triple<double, double, double>(System.Math.Round(point.X, 9), System.Math.Round(point.Y, 9), System.Math.Round(point.Z, 9));

        /// <summary>One point of a group of equal points.</summary>
        internal XYZ ns(IGrouping<Triple<double, double, double>, XYZ> group) => group.First();

        /// <summary>A Clipper2 point back in the XY plane.</summary>
        internal XYZ ns(PointD point) => new XYZ(point.x, point.y, 0.0);

        /// <summary>A point as a Clipper2 point (its plan position).</summary>
        internal PointD uh(XYZ point) => new PointD(point.X, point.Y);
    }
}
