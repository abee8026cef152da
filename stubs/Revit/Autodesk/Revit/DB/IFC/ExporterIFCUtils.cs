// Stand-in for the host (Revit API): loop utilities of the host's IFC exporter; areas and nesting are computed for real.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        private static double SignedArea(CurveLoop loop)
        {
            var p = loop.Select(c => c.GetEndPoint(0)).ToList();
            double area = 0;
            for (int i = 0; i < p.Count; i++)
                area += p[i].X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * p[i].Y;
            return area / 2;
        }
        public static bool AreSolidsEqual(Solid solid1, Solid solid2, ref Transform transform)
        {
            var box1 = solid1.GetBoundingBox();
            var box2 = solid2.GetBoundingBox();
            transform = Transform.CreateTranslation(box2.Min - box1.Min);
            return System.Math.Abs(solid1.Volume - solid2.Volume) < 1e-9 && (box2.Max - box2.Min).IsAlmostEqualTo(box1.Max - box1.Min, 1e-9);
        }
        public static double ComputeAreaOfCurveLoops(IList<CurveLoop> curveLoops)
        {
            var areas = curveLoops.Select(l => System.Math.Abs(SignedArea(l))).ToList();
            return areas.Count == 0 ? 0 : areas.Max() * 2 - areas.Sum();
        }
        private static bool Contains(CurveLoop outer, XYZ point)
        {
            var p = outer.Select(c => c.GetEndPoint(0)).ToList();
            bool inside = false;
            for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
                if ((p[i].Y > point.Y) != (p[j].Y > point.Y) && point.X < (p[j].X - p[i].X) * (point.Y - p[i].Y) / (p[j].Y - p[i].Y) + p[i].X)
                    inside = !inside;
            return inside;
        }
        public static string CreateProjectLevelGUID(Document document, IFCProjectLevelGUIDType guidType)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new System.Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(document.Title + "/" + guidType))).ToString().ToUpper();
        }
        /// <summary>The narrower plan extent of the type's geometry; 0 when the type has none.</summary>
        public static double GetMinSymbolWidth(FamilySymbol symbol)
        {
            var box = symbol.get_BoundingBox(null);
            return box == null ? 0 : System.Math.Min(box.Max.X - box.Min.X, box.Max.Y - box.Min.Y);
        }
        public static Curve GetWallTrimmedCurve(Wall wall) => (wall.Location as LocationCurve)?.Curve;
        /// <summary>The loops made fit for an extrusion along the direction: the outer one of each nesting counterclockwise, the ones inside it clockwise, outer first. An open loop is refused.</summary>
        public static IList<CurveLoop> ValidateCurveLoops(IList<CurveLoop> loops, XYZ extrDirVec)
        {
            if (loops.Any(l => l.IsOpen()))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A loop is open.");
            var result = new List<CurveLoop>();
            foreach (var group in SortCurveLoops(loops))
                foreach (var loop in group)
                {
                    var copy = CurveLoop.CreateViaCopy(loop);
                    if (copy.IsCounterclockwise(extrDirVec) != (loop == group[0]))
                        copy.Flip();
                    result.Add(copy);
                }
            return result;
        }
        public static IList<IList<CurveLoop>> SortCurveLoops(IList<CurveLoop> loops)
        {
            var ordered = loops.OrderByDescending(l => System.Math.Abs(SignedArea(l))).ToList();
            var groups = new List<IList<CurveLoop>>();
            foreach (var loop in ordered)
            {
                var point = loop.First().GetEndPoint(0);
                var owner = groups.FirstOrDefault(g => Contains(g[0], point) && !g.Skip(1).Any(h => Contains(h, point)));
                if (owner != null)
                    owner.Add(loop);
                else
                    groups.Add(new List<CurveLoop> { loop });
            }
            return groups;
        }
    }
}
