/*
 * Filters a list of toposolids against a set of curve loops. The first slab shape vertex of each
 * toposolid is its start point, and each loop is loaded into an R-tree of its curves. A toposolid
 * is kept unless its start point lies inside two or more loops. Lists with zero or one toposolid
 * are returned as given.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.RectangleCreatorNS;
using FloorToToposolidConverter.Entities.XYZComparerNS;
using FloorToToposolidConverter.Tools;
internal sealed class ToposolidMerger : OptionsProvider
{
    private readonly IRectangleCreator _rectangleFactory;
    private Document _doc;
    public ToposolidMerger(IRectangleCreator rectangleFactory)
    {
        _rectangleFactory = rectangleFactory;
    }
    public IList<Toposolid> Merge(IList<Toposolid> toposolids, IList<CurveLoop> curveLoops)
    {
        if (!toposolids.Any())
            return toposolids;
        if (toposolids.Count == 1)
            return toposolids;
        SetDoc(toposolids[0].Document);
        var crvs = GetCrvs(curveLoops);
        var f = GetCombinables(toposolids);
        return GetToposolids(f, crvs);
    }
    private void SetDoc(Document doc)
    {
        _doc = doc;
    }
    private IList<Toposolid> GetToposolids(IList<ToposolidInfo> f, IList<IList<Curve>> curveLoops)
    {
        var trees = curveLoops.Select(x => RTreeExtensionMethods.AddRange(new RTree.RTree<Curve>(), x)).ToList();
        // The condition reduces to "inside fewer than two loops." A point inside loops 1 and 3
        // counts 2 and is dropped, while a null start point is never inside and is kept.
        return f.Where(x => trees.Any(tree => IsInside(x.Start, tree)) == false ||
                            trees.Count(tree => IsInside(x.Start, tree)) >= 2 == false)
            .Select(x => x.Toposolid)
            .Where(x => x is Toposolid)
            .Cast<Toposolid>()
            .ToList();
    }
    private bool IsInside(XYZ point, RTree.RTree<Curve> tree)
    {
        return point != null && GeomUtils.IsPointInsideBoundaries(point, tree);
    }
    private IList<ToposolidInfo> GetCombinables(IList<Toposolid> toposolids)
    {
        return toposolids.Select(toposolid =>
            {
                var toposolidInfo = new ToposolidInfo(toposolid);
                var val = toposolid.GetSlabShapeEditor().SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
                if (!val.Any())
                    return toposolidInfo;
                // Only the first vertex's position is used as the point tested against the loops.
                toposolidInfo.Start = val.First().Position;
                return toposolidInfo;
            })
            .ToList();
    }
    private IList<IList<Curve>> GetCrvs(IList<CurveLoop> curveLoops)
    {
        return curveLoops.Select<CurveLoop, IList<Curve>>(x => x.ToList()).ToList();
    }
}
