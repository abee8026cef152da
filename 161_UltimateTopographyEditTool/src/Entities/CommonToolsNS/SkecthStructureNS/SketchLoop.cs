/*
 * Represents a closed chain of sketch curves. On construction, it orients the curves head to tail
 * and reverses the whole chain when GeomUtils reports it as counterclockwise. It answers
 * point-in-loop, border and loop-containment queries through an R-tree built from the current
 * curves. It keeps a tree of nested loops. It can split curves at points and then return the runs
 * of curves between two points, for example to build tessellated VisiblePoint rings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;

internal class SketchLoop
{
    private readonly Document _doc;
    private readonly IRectangleCreator _rectangleCreator;
    private readonly double _shortCurveTolerance;

    /// <summary>
    /// Target segment length used when a straight line is subdivided in precise tessellation mode.
    /// </summary>
    private const double Step = 1.0;

    /// <summary>
    /// The constructor keeps the list it receives, but reversal replaces it. The split methods call
    /// RemoveAt and Insert on it, so it must be a mutable list.
    /// </summary>
    public IList<SketchCurve> SketchCurves { get; private set; }
    public IList<SketchLoop> NestedLoops { get; }
    public SketchLoop OuterLoop { get; set; }

    public SketchLoop(Document doc, IList<SketchCurve> sketchCurves)
    {
        _doc = doc;
        _rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();
        _shortCurveTolerance = _doc.Application.ShortCurveTolerance;
        NestedLoops = new List<SketchLoop>();
        SketchCurves = sketchCurves;
        OrderSketchCurves();
    }

    /// <summary>
    /// A new tree is built on every call, so queries always see the curves as they are after any
    /// splits.
    /// </summary>
    private RTree.RTree<Curve> CreateCurvesTree()
    {
        var rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();
        return rectangleCreator.GetTree(SketchCurves.Select(s => s.Curve).ToList(), GeneralConsts.Epsilon / 2.0);
    }

    private void OrderSketchCurves()
    {
        // Chains of fewer than three curves cannot close a loop, so they are left as given.
        if (SketchCurves.Count < 3)
            return;

        // Only flips curves and never reorders them, so the input must already be in chain order.
        // For example, if the previous curve ends at B and this one runs C→B, it is reversed to
        // B→C.
        for (int i = 1; i < SketchCurves.Count; i += 1)
        {
            var prevCurve = SketchCurves[i - 1].Curve;
            var curve = SketchCurves[i].Curve;
            if (prevCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) >= GeneralConsts.Epsilon)
                SketchCurves[i].ReverseCurve();
        }

        // Counterclockwise chains are reversed, so every loop with three or more curves ends up in
        // the orientation that IsCounterclockwise rejects.
        if (!GeomUtils.IsCounterclockwise(SketchCurves.Select(s => s.Curve).ToList()))
            return;

        ReverseSketchCurves();
    }

    /// <summary>
    /// Flipping each curve and also reversing the list keeps the chain head to tail. For example,
    /// A→B, B→C, C→A becomes A→C, C→B, B→A.
    /// </summary>
    private void ReverseSketchCurves()
    {
        foreach (var s in SketchCurves)
        {
            s.ReverseCurve();
        }
        SketchCurves = SketchCurves.Reverse().ToList();
    }

    public void AddToNested(IList<SketchLoop> loops)
    {
        foreach (var loop in loops)
        {
            NestedLoops.Add(loop);
        }
    }

    /// <summary>
    /// Valid only when the chain has at least three curves and the last curve's end meets the first
    /// curve's start within Epsilon.
    /// </summary>
    public bool IsValid()
    {
        if (SketchCurves.Count < 3)
            return false;
        return SketchCurves.First().Curve.GetEndPoint(0).DistanceTo(SketchCurves.Last().Curve.GetEndPoint(1)) < GeneralConsts.Epsilon;
    }

    /// <summary>
    /// Uses a majority vote over the midpoints of up to ten of the other loop's curves, and a tie
    /// counts as not contained. With ten points and five inside, the result is false. An empty loop
    /// also gives false, since 0 &gt; 0 fails.
    /// </summary>
    public bool Contains(SketchLoop sketchLoop)
    {
        var insides = sketchLoop.GetCheckPoints(count: 10)
            .Select(IsPointInside).ToList();
        var posNumber = insides.Count(x => x);
        var negNumber = insides.Count(x => !x);
        var result = posNumber > negNumber;
        return result;
    }

    public bool IsPointInside(XYZ xyz)
    {
        var tree = CreateCurvesTree();
        // Each call builds its own tree, so Contains builds one tree per check point.
        return GeomUtils.IsPointInsideBoundaries(xyz, tree, count: 10);
    }

    private IList<XYZ> GetCheckPoints(int count)
    {
        return SketchCurves.Take(count).Select(s => s.GetMidPoint()).ToList();
    }

    /// <summary>
    /// Searches depth first and returns the deepest loop holding the point. Among sibling nested
    /// loops, the first one that holds the point wins. Returns null when the point is outside this
    /// loop.
    /// </summary>
    public SketchLoop IsPointInsideRecursive(XYZ point)
    {
        if (!IsPointInside(point))
            return null;
        var result = NestedLoops.Select(x => x.IsPointInsideRecursive(point)).FirstOrDefault(x => x != null);
        if (result == null)
            result = this;
        return result;
    }

    public void RemoveNested(SketchLoop sketchLoop)
    {
        NestedLoops.Remove(sketchLoop);
    }

    public IList<ElementId> GetIds()
    {
        return SketchCurves.Select(s => s.Id).ToList();
    }

    public IList<Curve> GetCurves()
    {
        return SketchCurves.Select(s => s.Curve).ToList();
    }

    public IList<VisiblePoint> GetPreliminaryPoints()
    {
        var points = TessellateCurves(TessellationMode.Precise);
        var result = new List<VisiblePoint>();
        for (int i = 0; i < points.Count; i += 1)
        {
            // Neighbours wrap around: the first point's previous point is the last one, and the
            // last point's next point is the first.
            var next = i == points.Count - 1 ? 0 : i + 1;
            var prev = i == 0 ? points.Count - 1 : i - 1;
            var p = new VisiblePoint(points[i], points[prev],
                points[next], visibleLoop: this);
            result.Add(p);
        }
        return result;
    }

    public IList<XYZ> TessellateCurves(TessellationMode tessMode)
    {
        // Each curve's final point is dropped because it equals the next curve's first point in a
        // head-to-tail closed chain, so no vertex appears twice.
        var points = GetCurves().Select(s => TessellateCurve(s, tessMode)).SelectMany(s => s.Take(s.Count - 1));
        return points.ToList();
    }

    private IList<XYZ> TessellateCurve(Curve curve, TessellationMode tessMode)
    {
        // Only straight lines in Precise mode get uniform subdivision. All other curves, and lines
        // in other modes, use Revit's own tessellation.
        if (curve is Line line &&
            tessMode is TessellationMode.Precise)
        {
            return TessellateLine(line);
        }

        return curve.Tessellate();
    }

    private IList<XYZ> TessellateLine(Line line)
    {
        if (line.Length < Step)
            return line.Tessellate();
        // A line of length 2.5 gives count 3 and step 2.5/3 ≈ 0.833. The points are at 0, 0.833
        // and 1.667, plus the end, which makes three segments each no longer than Step.
        var count = (int)(line.Length / Step) + 1;
        int i;
        double step;
        XYZ start;
        XYZ dir;
        var points = new List<XYZ>();
        var dif = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
        i = 0;
        step = line.Length / count;
        start = line.GetEndPoint(0);
        dir = dif;
        var pointsCount = count + 1;

        while (i < pointsCount - 1)
        {
            var point = start + i * dir * step;
            points.Add(point);
            i += 1;
        }
        // The end point is taken from the line itself rather than computed, so it matches the
        // curve's end exactly.
        points.Add(line.GetEndPoint(1));
        return points;
    }

    public void Split(XYZ firstPoint)
    {
        // Does nothing when no curve lies within Epsilon of the point.
        var firstCurve = GetCurveByPoint(firstPoint);
        if (firstCurve is null)
            return;
        SplitCurve(firstCurve, firstPoint);
    }

    public void Split(IList<XYZ> points)
    {
        foreach (var point in points)
        {
            Split(point);
        }
    }

    public void Split(XYZ firstPoint, XYZ secondPoint)
    {
        var firstCurve = GetCurveByPoint(firstPoint);
        var secondCurve = GetCurveByPoint(secondPoint);
        // A point on no curve of the loop is not split; the other point is still split alone.
        if (firstCurve is null || secondCurve is null)
        {
            Split(firstPoint);
            Split(secondPoint);
            return;
        }
        // Pieces on different curves are split independently. Two points on one curve must be
        // split together, because the first split removes that curve from the list.
        if (firstCurve != secondCurve)
        {
            SplitCurve(firstCurve, firstPoint);
            SplitCurve(secondCurve, secondPoint);
            return;
        }
        SplitOneCurve(firstCurve, firstPoint, secondPoint);
    }

    /// <summary>
    /// Picks the nearest curve within Epsilon, or returns null when none is that close.
    /// </summary>
    private SketchCurve GetCurveByPoint(XYZ point)
    {
        return SketchCurves.Where(x => x.DistanceTo(point) < GeneralConsts.Epsilon)
            .OrderBy(x => x.DistanceTo(point))
            .FirstOrDefault();
    }

    /// <summary>
    /// Replaces the curve at its own index with the non-null pieces from the splitter, so the chain
    /// order is kept.
    /// </summary>
    private void SplitOneCurve(SketchCurve sketchCurve, XYZ firstPoint, XYZ secondPoint)
    {
        var splitter = IoCContainer.ResolveMain<ICurveSplitter>();
        var newCurves = splitter.Split(sketchCurve.Curve, firstPoint, secondPoint);
        var none = newCurves.Where(x => x != null).ToList();
        var index = SketchCurves.IndexOf(sketchCurve);
        SketchCurves.RemoveAt(index);
        var sketchCurves = none.Select(s => new SketchCurve(s)).ToList();
        var i = 0;
        while (i < sketchCurves.Count)
        {
            SketchCurves.Insert(index + i, sketchCurves[i]);
            i += 1;
        }
    }

    /// <summary>
    /// Same replacement as SplitOneCurve, but with a single split point.
    /// </summary>
    private void SplitCurve(SketchCurve firstCurve, XYZ firstPoint)
    {
        var splitter = IoCContainer.ResolveMain<ICurveSplitter>();
        var newCurves = splitter.Split(firstCurve.Curve, firstPoint);
        var none = newCurves.Where(x => x != null).ToList();
        var index = SketchCurves.IndexOf(firstCurve);
        SketchCurves.RemoveAt(index);
        var sketchCurves = none.Select(s => new SketchCurve(s)).ToList();
        var i = 0;
        while (i < sketchCurves.Count)
        {
            SketchCurves.Insert(index + i, sketchCurves[i]);
            i += 1;
        }
    }

    /// <summary>
    /// Returns the two arcs of the loop: forward from the first point to the second, and forward
    /// from the second back to the first. Both points are expected to already be curve endpoints,
    /// for example after Split.
    /// </summary>
    public (IList<SketchCurve> first, IList<SketchCurve> second) TakeCurvesBetween(XYZ firstPoint, XYZ secondPoint)
    {
        var first = CollectCurvesInside(firstPoint, secondPoint);
        var second = CollectCurvesInside(secondPoint, firstPoint);
        return (first, second);
    }

    private IList<SketchCurve> CollectCurvesInside(XYZ firstPoint, XYZ secondPoint)
    {
        // The start curve is the one whose start point lies at firstPoint, and the end curve is
        // the one whose end point lies at secondPoint.
        var startCurve = SketchCurves.Where(x => x.Curve.GetEndPoint(0).DistanceTo(firstPoint) < GeneralConsts.Epsilon)
            .OrderBy(x => x.Curve.GetEndPoint(0).DistanceTo(firstPoint))
            .FirstOrDefault();

        var endCurve = SketchCurves.Where(x => x.Curve.GetEndPoint(1).DistanceTo(secondPoint) < GeneralConsts.Epsilon)
            .OrderBy(x => x.Curve.GetEndPoint(0).DistanceTo(firstPoint))
            .FirstOrDefault();

        var startInd = SketchCurves.IndexOf(startCurve);
        var link = new List<int> { startInd };
        var endInd = SketchCurves.IndexOf(endCurve);
        // Walks forward and wraps from the last index to zero. With five curves, a start of 3 and
        // an end of 1, the indices are 3, 4, 0, 1.
        while (link.Last() != endInd)
        {
            var num = link.Last() == SketchCurves.Count - 1 ? 0 : link.Last() + 1;
            link.Add(num);
        }
        return link.Select(s => SketchCurves[s]).ToList();
    }

    /// <summary>
    /// Lists the direct nested loops first, followed by the descendants of each one in turn.
    /// </summary>
    public IList<SketchLoop> GetAllNestedLoops()
    {
        return new List<SketchLoop>().Concat(NestedLoops)
            .Concat(NestedLoops.SelectMany(s => s.GetAllNestedLoops()))
            .ToList();
    }

    /// <summary>
    /// Copies the curves only, and the new loop re-orients them in its constructor. Nested loops
    /// and OuterLoop are not carried over.
    /// </summary>
    public SketchLoop Copy()
    {
        var curves = SketchCurves.Select(s => s.Copy()).ToList();
        return new SketchLoop(_doc, curves);
    }

    public bool IsPointInsideOrOnBorder(XYZ sketchPoint)
    {
        if (IsPointInside(sketchPoint))
            return true;

        return IsSketchPointOnBorder(sketchPoint);
    }

    /// <summary>
    /// The tree finds candidate curves near the point. A candidate then counts as the border only
    /// if projecting the point onto it lands within Revit's short curve tolerance.
    /// </summary>
    private bool IsSketchPointOnBorder(XYZ sketchPoint)
    {
        var tree = CreateCurvesTree();
        var queryRect = _rectangleCreator.GetRectangle(sketchPoint, tolerance: GeneralConsts.Epsilon / 2.0);
        var curves = tree.Intersects(queryRect);
        return curves.Any(x => x.Project(sketchPoint).XYZPoint.DistanceTo(sketchPoint) < _shortCurveTolerance);
    }

    /// <summary>
    /// Returns one start point per curve, in loop order. Because the chain is closed, end points
    /// would repeat these.
    /// </summary>
    public IList<XYZ> GetCornerPoints()
    {
        return SketchCurves.Select(s => s.Curve.GetEndPoint(0)).ToList();
    }
}
