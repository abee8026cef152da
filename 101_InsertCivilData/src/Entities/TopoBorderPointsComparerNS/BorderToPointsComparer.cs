/*
 * Decides whether two topography surfaces share the same outline. Each surface's border lines are
 * indexed in an R-tree, and every boundary point of the other surface must lie on one of those
 * lines. The check runs in both directions, so a single point of either surface off the other's
 * borders makes the result false.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.TopoBordersDefinerNS;
using RTree;
using System.Linq;
using System.Collections.Generic;
using InsertCivilData.Entities.RectangleCreatorNS;

namespace InsertCivilData.Entities.TopoBorderPointsComparerNS;

internal class BorderToPointsComparer : ITopoBorderPointsComparer
{
    private readonly ITopoBordersAnalyser _topoBordersAnalyser;
    private readonly IRectangleCreator _rectangleCreator;

    public BorderToPointsComparer(ITopoBordersAnalyser topoBordersAnalyser, IRectangleCreator rectangleCreator)
    {
        _topoBordersAnalyser = topoBordersAnalyser;
        _rectangleCreator = rectangleCreator;
    }

    public bool AreTopoBorderPointsSame(
        TopographySurface topo1, TopographySurface topo2)
    {
        if (!Compare(topo1, topo2))
        {
            return false;
        }
        return Compare(topo2, topo1);
    }

    private bool Compare(
        TopographySurface topo1, TopographySurface topo2)
    {
        var rTree=CreateRtree(topo1);
        return AreAllPointsNearBorder(rTree, topo2);
    }

    private RTree<Line> CreateRtree(TopographySurface topo1)
    {
        var borders = GetTopoBorders(topo1);
        return CreateRtreeFromLines(borders);
    }

    private RTree<Line> CreateRtreeFromLines(IList<Line> borders)
    {
        var res = new RTree<Line>();
        foreach (var line in borders)
        {
            var rect = _rectangleCreator.GetRectangleFromCurve(line, 0.01);
            res.Add(rect, line);
        }

        return res;
    }

    private IList<Line> GetTopoBorders(TopographySurface topo1)
    {
        // GetBorders yields groups of lines; they are flattened because only whether a point
        // touches some line matters here.
        return _topoBordersAnalyser.GetBorders(topo1).SelectMany(s => s).ToList();
    }

    private bool AreAllPointsNearBorder(RTree<Line> rTree, TopographySurface topo2)
    {
        // Returns false at the first point with no border line under it; a surface with no
        // boundary points passes.
        foreach (XYZ point in topo2.GetBoundaryPoints())
        {
            var rec = _rectangleCreator.GetRectangleFromPoints(point, 0.01);
            // The R-tree only narrows the candidates by their rectangles; IsPointLieOnLine makes
            // the final decision.
            if (!rTree.Intersects(rec)
                .ToList().Any(x => IsPointLieOnLine(x,point)))
            {
                return false;
            }
        }

        return true;
    }

    private bool IsPointLieOnLine(Line line, XYZ point)
    {
        // Project gives the nearest point on the bounded line, so a point beyond a line's end
        // passes only if it is within 1e-05 of that end.
        return line.Project(point).XYZPoint.DistanceTo(point) < 1e-05;
    }
}
