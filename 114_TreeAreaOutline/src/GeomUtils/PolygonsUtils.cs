using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Clipper2Lib;

namespace TreeAreaOutline.GeomUtils
{
    /// <summary>
    /// The outlines of the plants' crowns: the crowns that cross each other are grouped, each
    /// group's crowns are united (with Clipper) into outer outlines and holes, and holes can be
    /// filled. Outlines are point lists in the crowns' plane, not closed by a repeated point.
    /// </summary>
    public static class PolygonsUtils
    {
        /// <summary>Clipper works on integers: points per foot.</summary>
        private const double Scale = 10000.0;

        /// <summary>
        /// Groups the crowns whose shapes overlap or touch, directly or through other crowns.
        /// </summary>
        public static List<List<((Element element, ElementId assemblyId) element, Curve curve)>> GroupCrossingGeometry(
            Document doc,
            List<((Element element, ElementId assemblyId) element, Curve curve)> crowns)
        {
            var paths = crowns.Select(c => ToPath(c.curve.Tessellate())).ToList();
            var group = Enumerable.Range(0, crowns.Count).ToArray();

            int Root(int i)
            {
                while (group[i] != i)
                {
                    i = group[i];
                }

                return i;
            }

            for (int i = 0; i < crowns.Count; i++)
            {
                for (int j = i + 1; j < crowns.Count; j++)
                {
                    var union = Clipper.Union(new Paths64 { paths[i], paths[j] }, FillRule.NonZero);
                    if (union.Count(Clipper.IsPositive) == 1)
                    {
                        group[Root(j)] = Root(i);
                    }
                }
            }

            return Enumerable.Range(0, crowns.Count)
                .GroupBy(Root)
                .Select(g => g.Select(i => crowns[i]).ToList())
                .ToList();
        }

        /// <summary>
        /// Unites each group's crowns and grows the union by the offset; the holes inside are kept
        /// only when they are to be shown.
        /// </summary>
        public static List<(List<(Element element, ElementId assemblyId)> element, List<List<XYZ>> resultPointsList)> GetUnionOutlineGeometry(
            List<List<((Element element, ElementId assemblyId) element, Curve curve)>> groups,
            double offset,
            bool showHoles)
        {
            var result = new List<(List<(Element element, ElementId assemblyId)> element, List<List<XYZ>> resultPointsList)>();
            foreach (var crowns in groups)
            {
                var points = crowns.Select(c => c.curve.Tessellate()).ToList();
                double z = points.First().First().Z;
                var union = Clipper.Union(new Paths64(points.Select(ToPath)), FillRule.NonZero);
                if (offset > 0)
                {
                    union = Clipper.InflatePaths(union, offset * Scale, Clipper2Lib.JoinType.Round, EndType.Polygon);
                }

                var loops = union.Where(path => showHoles || Clipper.IsPositive(path))
                    .Select(path => path.Select(p => new XYZ(p.X / Scale, p.Y / Scale, z)).ToList())
                    .ToList();
                result.Add((crowns.Select(c => c.element).ToList(), loops));
            }

            return result;
        }

        /// <summary>
        /// Drops the loops that lie inside another loop of their group, so only the outer outlines
        /// stay.
        /// </summary>
        public static IEnumerable<(List<(Element element, ElementId assemblyId)> element, List<List<XYZ>> resultPointsList)> FillInnerPolygons(
            List<(List<(Element element, ElementId assemblyId)> element, List<List<XYZ>> resultPointsList)> outlines)
        {
            foreach (var outline in outlines)
            {
                var paths = outline.resultPointsList.Select(ToPath).ToList();
                var outer = outline.resultPointsList
                    .Where((loop, i) => !paths.Where((other, j) => j != i)
                        .Any(other => Clipper.PointInPolygon(paths[i][0], other) == PointInPolygonResult.IsInside))
                    .ToList();
                yield return (outline.element, outer);
            }
        }

        private static Path64 ToPath(IEnumerable<XYZ> points)
        {
            var path = new Path64(points.Select(p => new Point64((long)System.Math.Round(p.X * Scale), (long)System.Math.Round(p.Y * Scale))));
            if (path.Count > 1 && path[0] == path[path.Count - 1])
            {
                path.RemoveAt(path.Count - 1);
            }

            return path;
        }
    }
}
