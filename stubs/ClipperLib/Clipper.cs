// Stand-in for ClipperLib (the old Clipper library, not served): its static polygon calls, each handed on to the served Clipper2.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public class Clipper
    {
        /// <summary>Removes the vertices that lie within distance of the line through their neighbours (repeated and collinear points).</summary>
        public static List<IntPoint> CleanPolygon(List<IntPoint> poly, double distance = 1.415) =>
            FromPath(Clipper2Lib.Clipper.SimplifyPath(ToPath(poly), distance, true));

        /// <summary>Offsets closed polygons by delta: outward where delta is positive, inward where it is negative.</summary>
        public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> poly, double delta, JoinType jointype) =>
            Clipper2Lib.Clipper.InflatePaths(ToPaths(poly), delta, ToJoinType(jointype), EndType.Polygon).Select(FromPath).ToList();

        /// <summary>Splits a self-intersecting polygon into simple polygons: the union of the polygon with itself under the fill rule.</summary>
        public static List<List<IntPoint>> SimplifyPolygon(List<IntPoint> poly, PolyFillType fillType = PolyFillType.pftEvenOdd) =>
            Clipper2Lib.Clipper.Union(new Paths64 { ToPath(poly) }, ToFillRule(fillType)).Select(FromPath).ToList();

        private static List<IntPoint> FromPath(Path64 path) => path.Select(p => new IntPoint(p.X, p.Y)).ToList();

        private static FillRule ToFillRule(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.pftNonZero: return FillRule.NonZero;
                case PolyFillType.pftPositive: return FillRule.Positive;
                case PolyFillType.pftNegative: return FillRule.Negative;
                default: return FillRule.EvenOdd;
            }
        }

        private static Clipper2Lib.JoinType ToJoinType(JoinType jointype)
        {
            switch (jointype)
            {
                case JoinType.jtRound: return Clipper2Lib.JoinType.Round;
                case JoinType.jtMiter: return Clipper2Lib.JoinType.Miter;
                default: return Clipper2Lib.JoinType.Square;
            }
        }

        private static Path64 ToPath(List<IntPoint> poly)
        {
            var path = new Path64(poly.Count);
            path.AddRange(poly.Select(p => new Point64(p.X, p.Y)));
            return path;
        }

        private static Paths64 ToPaths(List<List<IntPoint>> polys)
        {
            var paths = new Paths64(polys.Count);
            paths.AddRange(polys.Select(ToPath));
            return paths;
        }
    }
}
