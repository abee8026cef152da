// Stand-in for the host (Revit API): stand-in only, the host's solid kernel cut down to solids made of vertical prisms (plan polygons between two heights), whose booleans are computed for real with Clipper2.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
namespace Autodesk.Revit.DB
{
    internal sealed class PrismCells
    {
        private const int Precision = 6;
        public PrismCells(IEnumerable<(PathsD Plan, double Bottom, double Top)> cells)
        {
            Cells = cells.ToList();
        }
        public static Solid Boolean(Solid a, Solid b, BooleanOperationsType type)
        {
            var clip = type == BooleanOperationsType.Intersect ? ClipType.Intersection : type == BooleanOperationsType.Union ? ClipType.Union : ClipType.Difference;
            var levels = a.Prisms.Cells.Concat(b.Prisms.Cells).SelectMany(c => new[] { c.Bottom, c.Top }).Distinct().OrderBy(z => z).ToList();
            var result = new List<(PathsD Plan, double Bottom, double Top)>();
            for (int i = 0; i + 1 < levels.Count; i++)
            {
                double bottom = levels[i], top = levels[i + 1];
                if (top - bottom < 1e-9)
                    continue;
                var plan = Clipper.BooleanOp(clip, a.Prisms.PlanBetween(bottom, top), b.Prisms.PlanBetween(bottom, top), FillRule.NonZero, Precision);
                if (Math.Abs(Clipper.Area(plan)) < 1e-9)
                    continue;
                var last = result.LastOrDefault();
                if (result.Count > 0 && Math.Abs(last.Top - bottom) < 1e-9 && Math.Abs(Clipper.Area(Clipper.Xor(last.Plan, plan, FillRule.NonZero, Precision))) < 1e-9)
                    result[result.Count - 1] = (last.Plan, last.Bottom, top);
                else
                    result.Add((plan, bottom, top));
            }
            return ToSolid(new PrismCells(result));
        }
        public List<(PathsD Plan, double Bottom, double Top)> Cells { get; }
        public static PrismCells FromLoops(IList<CurveLoop> loops, double bottom, double top)
        {
            var paths = new PathsD();
            for (int k = 0; k < loops.Count; k++)
            {
                var path = new PathD(loops[k].SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).Select(p => new PointD(p.X, p.Y)));
                if ((Clipper.Area(path) > 0) != (k == 0))
                    path.Reverse();
                paths.Add(path);
            }
            return new PrismCells(new[] { (Clipper.Union(paths, FillRule.NonZero), bottom, top) });
        }
        public PrismCells HalfSpace(double height, bool above) => new PrismCells(Cells
            .Select(c => (c.Plan, Bottom: above ? Math.Max(c.Bottom, height) : c.Bottom, Top: above ? c.Top : Math.Min(c.Top, height)))
            .Where(c => c.Top - c.Bottom > 1e-9));
        private PathsD PlanBetween(double bottom, double top) =>
            Clipper.Union(new PathsD(Cells.Where(c => c.Bottom <= bottom + 1e-9 && c.Top >= top - 1e-9).SelectMany(c => c.Plan)), FillRule.NonZero);
        public static Solid ToSolid(PrismCells prisms)
        {
            var faces = new List<Face>();
            foreach (var cell in prisms.Cells)
            {
                var outers = cell.Plan.Where(p => Clipper.Area(p) > 0).ToList();
                foreach (var outer in outers)
                {
                    var holes = cell.Plan.Where(p => Clipper.Area(p) < 0 && Clipper.PointInPolygon(p[0], outer) != PointInPolygonResult.IsOutside).ToList();
                    var rings = new[] { outer }.Concat(holes).ToList();
                    faces.Add(new PlanarFace(rings.Select(r => Loop(r.AsEnumerable().Reverse().ToList(), cell.Bottom)).ToList()));
                    faces.Add(new PlanarFace(rings.Select(r => Loop(r, cell.Top)).ToList()));
                }
                foreach (var ring in cell.Plan)
                    for (int i = 0; i < ring.Count; i++)
                    {
                        PointD a = ring[i], b = ring[(i + 1) % ring.Count];
                        faces.Add(new PlanarFace(new List<CurveLoop> { Polygon(new List<XYZ> { new XYZ(a.x, a.y, cell.Bottom), new XYZ(b.x, b.y, cell.Bottom), new XYZ(b.x, b.y, cell.Top), new XYZ(a.x, a.y, cell.Top) }) }));
                    }
            }
            return new Solid(faces) { Prisms = prisms };
        }
        private static CurveLoop Loop(IList<PointD> ring, double z) => Polygon(ring.Select(p => new XYZ(p.x, p.y, z)).ToList());
        private static CurveLoop Polygon(IList<XYZ> points)
        {
            var loop = new CurveLoop();
            for (int i = 0; i < points.Count; i++)
                loop.Append(Line.CreateBound(points[i], points[(i + 1) % points.Count]));
            return loop;
        }
        public PrismCells Translate(XYZ vector) => new PrismCells(Cells.Select(c =>
            (new PathsD(c.Plan.Select(p => new PathD(p.Select(q => new PointD(q.x + vector.X, q.y + vector.Y))))), c.Bottom + vector.Z, c.Top + vector.Z)));
        public double Volume => Cells.Sum(c => Clipper.Area(c.Plan) * (c.Top - c.Bottom));
    }
}
