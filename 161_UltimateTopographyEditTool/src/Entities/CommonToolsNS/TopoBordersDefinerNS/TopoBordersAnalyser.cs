/*
 * Finds the outer boundary loops of a topography surface from its triangle mesh. Every triangle
 * contributes its edges. Edges that overlap another edge are dropped, so only edges used by a
 * single triangle survive. The survivors are chained end to end into loops using an R-tree spatial
 * lookup. Gaps between neighbours in each loop are then closed, and each loop is returned as a
 * list of lines.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.Compareres;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoBordersDefinerNS;

internal class TopoBordersAnalyser:ITopoBordersAnalyser
{
    public IList<List<Line>> GetBorders(TopographySurface topo)
    {
        Mesh mesh = GetTopoMesh(topo);
        return Create(mesh);
    }

    private Mesh GetTopoMesh(TopographySurface topo)
    {
        // Takes only the first Mesh in the element geometry; yields null when the geometry holds
        // no mesh.
        return topo.get_Geometry(new Options()).FirstOrDefault(x=>x is Mesh) as Mesh;
    }

    public IList<List<Line>> Create(Mesh mesh)
    {
        // Interior edges come out twice here, once per triangle that shares them.
        var iniCurves = CollectAllCurves(mesh);

        // Only edges that no other edge lies on are kept, which leaves the boundary edges.
        var curves = GetCurvesWithoutIntersection(iniCurves);

        // Reversed lines and the lines built by MergeEnds are still Line instances, so the type
        // filter keeps them.
        return OrderCurves(curves.ToList().Cast<Curve>().ToList())
               .Select(s => MergeEnds(s).ToList())
               .Select(s => s.Where(x => x is Line).ToList().Cast<Line>().ToList()).ToList();
    }

    private IList<Line> CollectAllCurves(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle)
                         .SelectMany(GetBorders).ToList();
    }

    private IEnumerable<Line> GetBorders(MeshTriangle triangle)
    {
        var res = new List<Line>();

        var pts = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();

        // Vertices closer than 1e-6 are merged first. With only two distinct points, both A→B and
        // B→A are emitted; with one point, none are.
        pts = pts.Distinct(_xyzComparer).ToList();

        for (int i = 0; i < pts.Count; i++)
        {
            // Wraps the last vertex back to the first, so three points give the edges 0→1, 1→2 and
            // 2→0.
            int nextIndex = i == pts.Count - 1 ? 0 : i + 1;

            try
            {
                var val = Line.CreateBound(pts[i], pts[nextIndex]);
                res.Add(val);
            }
            catch(Exception e)
            {
                // Line.CreateBound throws for segments too short to build, and such edges are
                // skipped.
                continue;
            }
        }

        return res;
    }

    private IList<Line> GetCurvesWithoutIntersection(IList<Line> lines)
    {
        var rectangles = new RTree<Line>();

        List<Line> res = new List<Line>();

        foreach (var line in lines)
        {
            var rec = CreateRectagnleFromLine(line);

            // The R-tree only narrows the candidates by padded bounding box; the real test is
            // Intersect.
            var intersects = rectangles.Intersects(rec).ToList().Where(x => Intersect(x, line)).ToList();

            // A shared edge's first copy sits in res. When the second copy arrives, it removes the
            // first and is not added itself, so neither survives.
            res = res.Except(intersects).ToList();

            if (intersects.Any() is false)
                res.Add(line);

            // Every line is indexed, even one that was dropped, so a later overlapping copy still
            // finds it.
            rectangles.Add(rec, line);
        }

        return res;
    }

    private bool Intersect(Line line, Line line1)
    {
        // On equal lengths, line1 is taken as the longer one.
        var firstLine = line.Length > line1.Length ? line : line1;

        var secondLine = new List<Line> { line, line1 }.Except(new List<Line> { firstLine }).First();

        // True when both ends of the shorter line project onto the longer one within 1e-6, meaning
        // the shorter segment lies along the longer.
        return Enumerable.Range(0, 2).Select(secondLine.GetEndPoint)
                         .ToList().All(x => firstLine.Project(x).XYZPoint.DistanceTo(x) < 0.000001);
    }

    /// <summary>
    /// Pads the box by _tolerance on every axis, so that lines which are exactly axis-aligned still
    /// get a box with some volume.
    /// </summary>
    private Rectangle CreateRectagnleFromLine(Line line)
    {
        var points = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();

        var xMin = points.Min(s => s.X) - _tolerance;
        var xMax = points.Max(s => s.X) + _tolerance;

        var yMin = points.Min(s => s.Y) - _tolerance;
        var yMax = points.Max(s => s.Y) + _tolerance;

        var zMin = points.Min(s => s.Z) - _tolerance;
        var zMax = points.Max(s => s.Z) + _tolerance;

        var rec = new Rectangle((float)xMin, (float)yMin,
                                  (float)xMax, (float)yMax,
                                  (float)zMin, (float)zMax);

        return rec;
    }

    private IList<IList<Curve>> OrderCurves(IList<Curve> iniCurves)
    {
        // Holds the curves not yet placed in any chain. The input must be non-empty, because First
        // is called on it.
        var iniCurve = new HashSet<Curve>(iniCurves);

        var res = new List<IList<Curve>>();

        IList<Curve> currentCurveList = new List<Curve>();

        currentCurveList.Add(iniCurve.First());

        iniCurve.Remove(currentCurveList.First());

        // Boxes are padded by 0.1 and built over all curves, so each hit is filtered against the
        // remaining set.
        var rtree = CreateRtreeFromCurves(iniCurves.ToList());

        Curve currentCurve;

        while (iniCurve.Count > 0)
        {
            var cut = currentCurveList.Last();

            XYZ point;

            point = cut.GetEndPoint(1);

            var rect = GetRectangleFromPoints(new List<XYZ> { point }, _tolerance);

            var intersectsItems = rtree.Intersects(rect).Where(iniCurve.Contains).ToList();

            #region Получить кривую, начальная точка которой равна cut.End
            // Extending forward: a curve that starts at the chain's end is appended as it is.
            currentCurve = intersectsItems.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < _tolerance);

            if (currentCurve != null)
            {
                currentCurveList.Add(currentCurve);
                iniCurve.Remove(currentCurve);
                continue;
            }
            #endregion

            #region Получить кривую, конечная точка которой равна cut.End
            currentCurve = intersectsItems.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < _tolerance);

            if (currentCurve != null)
            {
                // A curve that ends at the chain's end is reversed, so the chain keeps a single
                // direction.
                currentCurveList.Add(currentCurve.CreateReversed());
                iniCurve.Remove(currentCurve);
                continue;
            }
            #endregion

            // The chain then grows backward from the start of its first curve.
            point = currentCurveList.First().GetEndPoint(0);

            rect = GetRectangleFromPoints(new List<XYZ> { point }, _tolerance);

            intersectsItems = rtree.Intersects(rect).Where(iniCurve.Contains).ToList();

            #region Получить кривую, конечная точка которой равна началу цепочки
            currentCurve = intersectsItems.FirstOrDefault(x => x.GetEndPoint(1).DistanceTo(point) < _tolerance);

            if (currentCurve != null)
            {
                // A curve that ends at the chain's start already points into the chain and is
                // prepended unchanged.
                currentCurveList.Insert(0, currentCurve);
                iniCurve.Remove(currentCurve);
                continue;
            }
            #endregion

            #region Получить кривую, начальная точка которой равна началу цепочки
            currentCurve = intersectsItems.FirstOrDefault(x => x.GetEndPoint(0).DistanceTo(point) < _tolerance);

            if (currentCurve != null)
            {
                currentCurveList.Insert(0, currentCurve.CreateReversed());
                iniCurve.Remove(currentCurve);
                continue;
            }
            #endregion

            #region Закрыть текущий контур и начать новый
            // Nothing connects at either end, so this loop is finished and a new one is seeded
            // from any remaining curve.
            res.Add(currentCurveList);

            currentCurveList = new List<Curve>();

            var new_cut = iniCurve.First();

            currentCurveList.Add(new_cut);

            iniCurve.Remove(new_cut);
            #endregion
        }
        // The last chain is added after the loop, because the loop only adds a chain when it
        // starts the next one.
        res.Add(currentCurveList);

        return res;
    }

    private List<Curve> MergeEnds(IList<Curve> lines)
    {
        var res = new List<Curve>(lines);

        for (int i = 0; i < res.Count; i++)
        {
            var line = res[i];
            var start = line.GetEndPoint(1);

            // Wraps to the first curve, treating the chain as a closed loop.
            int ii = i == res.Count - 1 ? 0 : i + 1;

            XYZ end;
            end = res[ii].GetEndPoint(0);

            if (end.DistanceTo(start) < 0.000001)
                continue;

            // On a gap, curve i is replaced by a line from its start to the next curve's start.
            // For example, an end at (1,0,0) and a next start at (1,0.01,0) makes curve i end at
            // (1,0.01,0).
            var med = Line.CreateBound(line.GetEndPoint(0), end);

            res[i] = med;
        }
        return res;
    }

    private RTree<Curve> CreateRtreeFromCurves(List<Curve> curveList, double tolerance = 0.1)
    {
        var res = new RTree<Curve>();

        foreach (var curve in curveList)
        {
            var rect = GetRectangleFromCurve(curve, tolerance);

            res.Add(rect, curve);
        }

        return res;
    }

    private Rectangle GetRectangleFromCurve(Curve curve, double tolerance = 0.1)
    {
        // Tessellation points are used so that the box also covers non-line curves.
        var points = curve.Tessellate();
        return GetRectangleFromPoints(points, tolerance);
    }

    private static Rectangle GetRectangleFromPoints(IList<XYZ> points, double tolerance = 0.1)
    {
        var xMin = points.Min(s => s.X) - tolerance;
        var xMax = points.Max(s => s.X) + tolerance;

        var yMin = points.Min(s => s.Y) - tolerance;
        var yMax = points.Max(s => s.Y) + tolerance;

        var zMin = points.Min(s => s.Z) - tolerance;
        var zMax = points.Max(s => s.Z) + tolerance;

        return new Rectangle((float)xMin, (float)yMin,
                             (float)xMax, (float)yMax,
                             (float)zMin, (float)zMax);
    }

    /// <summary>
    /// Points within 1e-6 of each other count as one triangle vertex.
    /// </summary>
    private UltimateTopographyEditTool.Common.Compareres.XYZComparer _xyzComparer = new UltimateTopographyEditTool.Common.Compareres.XYZComparer(0.000001);

    /// <summary>
    /// The 0.001 value pads the query boxes and sets the largest distance at which two endpoints
    /// match while chaining.
    /// </summary>
    private double _tolerance = 0.001;
}
