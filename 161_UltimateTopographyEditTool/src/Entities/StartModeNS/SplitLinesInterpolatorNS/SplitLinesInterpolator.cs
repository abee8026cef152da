/*
 * Evens out elevations along chains of highlighted topography lines: each chain's interior joints
 * get heights taken linearly, by horizontal distance, between the chain's first and last
 * endpoints. Chains come either from highlighted creases or from border curves whose two ends are
 * both highlighted boundary points. IsAvailable checks that the highlight fits one of these two
 * forms. Start gathers the chains, computes the new joint heights, applies them through the topo
 * manager, refreshes the crease preview in a transaction and records one undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RTree;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SplitLinesInterpolatorNS;

internal class SplitLinesInterpolator : ISplitLinesInterpolator
{
    private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
    private readonly ITopoPointsCollector _topoPointsCollector;
    private readonly ITopoManager _topoManager;
    private readonly ICreaseManager _creaseManager;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly IRectangleCreator _rectangleCreator;
    private readonly ICurrentState _currentState;

    /// <summary>
    /// Set by Init at the start of Start and read by UpdatePreviewCreases, so it holds the document
    /// of the latest Start call.
    /// </summary>
    private Document _doc;

    public SplitLinesInterpolator(IHighlightedTopoElementsManager highlightedTopoElementsManager,
        ITopoPointsCollector topoPointsCollector, ITopoManager topoManager, ICreaseManager creaseManager,
        IUndoRedoManager undoRedoManager, IRectangleCreator rectangleCreator, ICurrentState currentState)
    {
        _highlightedTopoElementsManager = highlightedTopoElementsManager;
        _topoPointsCollector = topoPointsCollector;
        _topoManager = topoManager;
        _creaseManager = creaseManager;
        _undoRedoManager = undoRedoManager;
        _rectangleCreator = rectangleCreator;
        _currentState = currentState;
    }

    /// <summary>
    /// If no chain gives any point, the method returns before any change, preview refresh or undo
    /// entry.
    /// </summary>
    public void Start(UIApplication uiApp)
    {
        Init(uiApp);
        var highlightedElements = GetHighlightedElements();
        var curvesSets = GetSetsOfCurves(highlightedElements);
        var pointsWithElevations = GetPointsWithElevationsFomSets(curvesSets);
        if (!pointsWithElevations.Any()) return;
        ChangePointsElevation(pointsWithElevations);
        UpdatePreviewCreases();
        AddToUndo();
    }

    private IList<IHighlightElement> GetHighlightedElements()
    {
        return _highlightedTopoElementsManager.GetHighlightedElements();
    }


    public bool IsAvailable()
    {
        var highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();
        if (!highlightedElements.Any()) return false;
        // Crease selections are tried first; a selection that mixes creases and points fails both
        // checks.
        if (AllAreConnectedSetsOfCreases(highlightedElements)) return true;
        if (AllAreBoundaryPoints(highlightedElements)) return true;
        return false;
    }

    private bool AllAreBoundaryPoints(IList<IHighlightElement> highlightedElements)
    {
        // Highlighted elements that are neither creases nor topo points are ignored here rather
        // than rejected.
        if (highlightedElements.Any(x => x is EnvCrease)) return false;
        var points = highlightedElements.OfType<ITopoPoint>().ToList();
        // The boundary test runs inside the scope returned by InitPointsTree, which is disposed
        // once every point has been tested.
        using (_topoManager.GetTopoElement().InitPointsTree())
        {
            if (!points.All(x => _topoManager.IsBoundaryPoint(x.XYZPoint))) return false;
        }

        // Boundary points are accepted only if they produce at least one open chain of border
        // curves.
        return GetSetsOfCurvesFromBoundaryTopoPoints(highlightedElements).Any();
    }

    private bool AllAreConnectedSetsOfCreases(IList<IHighlightElement> highlightedElements)
    {
        if (highlightedElements.Any(x => !(x is EnvCrease))) return false;
        var highlightedCreases = highlightedElements.OfType<EnvCrease>();
        var lines = highlightedCreases.Select(s => s.Line).ToList();
        if (!CheckLines(lines)) return false;
        // A selection passes only if ordering gives at least one chain of two or more lines, since
        // a single line has no interior joint to adjust.
        return DoesAnySetContainMoreThanOneCurve(lines);
    }

    private bool DoesAnySetContainMoreThanOneCurve(IList<Line> lines)
    {
        var sets = GeomUtils.OrderCurves2(lines.Cast<Curve>().ToList());
        return sets.Any(x => x.Count > 1);
    }

    /// <summary>
    /// Rejects branching: at each endpoint of each line, the curves in the spatial tree that end
    /// within Epsilon of that point are counted, and the line itself is among them. Three or more
    /// lines meeting at one point make the selection invalid, so every point joins at most two
    /// lines.
    /// </summary>
    private bool CheckLines(IList<Line> lines)
    {
        var tree = _rectangleCreator.GetTree(lines.Cast<Curve>().ToList());
        foreach (var line in lines)
        {
            using var points = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList().GetEnumerator();
            while (points.MoveNext())
            {
                var point = points.Current;
                var rect = _rectangleCreator.GetRectangle(point);
                if (tree
                        .Intersects(rect)
                        .Count(x => IsEndPoint(x, point)) > 2)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// True when either end of the curve lies within Epsilon of the point.
    /// </summary>
    private bool IsEndPoint(Curve curve, XYZ point) =>
        Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .Any(x => x.DistanceTo(point) < GeneralConsts.Epsilon);

    private void AddToUndo()
    {
        _undoRedoManager.AddToUndo();
    }

    private void UpdatePreviewCreases()
    {
        // The preview update runs in its own transaction, named after this method, and is
        // committed before the undo step is recorded.
        using var t = new Transaction(_doc);
        t.Start(nameof(UpdatePreviewCreases));
        _creaseManager.UpdatePreviewCreases();
        t.Commit();
    }


    private void ChangePointsElevation(IList<(ITopoPoint topoPoint, double elevation)> pointsWithElevation)
    {
        // Points and elevations are split into two lists in the same order, so index i of each
        // list refers to the same pair.
        var points = pointsWithElevation.Select(s => s.topoPoint).ToList();
        var elevations = pointsWithElevation.Select(s => s.elevation).ToList();
        _topoManager.ChangePointsElevationIndividually(points, elevations);
    }

    private IList<(ITopoPoint topoPoint, double elevation)> GetPointsWithElevationsFomSets(
        IList<IList<Curve>> sets) =>
        sets.SelectMany(GetPointsWithElevations).ToList();

    /// <summary>
    /// Treats the curves as an ordered chain in which the end of curve i is the joint with curve
    /// i+1. The first curve's start and the last curve's end keep their heights. Each joint gets
    /// startZ + (endZ - startZ) * (flat length up to the joint) / (total flat length). Example:
    /// flat lengths 10, 30, 20 with startZ 0 and endZ 60 give a total of 60, so the two joints get
    /// 10 and 40.
    /// </summary>
    private IList<(ITopoPoint topoPoint, double elevation)> GetPointsWithElevations(IList<Curve> curves)
    {
        if (curves.Count() < 2) return new List<(ITopoPoint topoPoint, double elevation)>();
        var startElevation = curves.FirstOrDefault()?.GetEndPoint(0).Z ?? 0.0;
        var endElevation = curves.LastOrDefault()?.GetEndPoint(1).Z ?? 0.0;
        var result = new List<(ITopoPoint topoPoint, double elevation)>();
        var lengths = curves.Select(GetFlatLength).ToList();
        var totalLength = lengths.Sum(x => x);
        var length = 0.0;
        for (var i = 0; i < curves.Count - 1; i++)
        {
            length += lengths[i];
            var p = curves[i].GetEndPoint(1);
            var topoPoint = _topoPointsCollector.GetTopoPointByPoint(p);
            // Joints that match no topo point are skipped, but their length still counts toward
            // the later joints.
            if (topoPoint == null) continue;
            var elevation = startElevation + (endElevation - startElevation) * length / totalLength;
            result.Add((topoPoint, elevation));
        }

        return result;
    }

    /// <summary>
    /// Tessellates the curve, sets every point's Z to 0 and adds up the segment lengths, so slope
    /// does not change the result. For a line this is its horizontal length.
    /// </summary>
    private double GetFlatLength(Curve curve)
    {
        var lengths = 0.0;
        var points = curve
            .Tessellate()
            .Select(s => GeomUtils.SetElevation(s, 0.0))
            .ToList();
        for (var i = 0; i < points.Count - 1; i++) lengths += points[i].DistanceTo(points[i + 1]);
        return lengths;
    }

    private IList<IList<Curve>> GetSetsOfCurves(IList<IHighlightElement> highlightedElements)
    {
        if (!highlightedElements.Any()) return new List<IList<Curve>>();
        // Only the first element decides the path, which relies on IsAvailable having already
        // rejected mixed selections.
        if (highlightedElements.FirstOrDefault() is EnvCrease) return GetSetsOfCurvesFromCreases(highlightedElements);
        return GetSetsOfCurvesFromBoundaryTopoPoints(highlightedElements);
    }

    private IList<IList<Curve>> GetSetsOfCurvesFromBoundaryTopoPoints(IList<IHighlightElement> highlightedElements)
    {
        var points = highlightedElements.OfType<ITopoPoint>().ToList();
        // Border curves from all groups returned by GetBorders are flattened into one list before
        // they are filtered.
        var borders = _topoManager.GetBorders().SelectMany(s => s).ToList();
        var bordersToCheck = GetBordersToCheck(points, borders);
        // Closed chains are dropped because their first start and last end are the same point,
        // which leaves no two distinct ends to interpolate between.
        return GeomUtils.OrderCurves2(GetCurvesConnectedToPoints(bordersToCheck, points))
            .Where(x => !IsClosed(x))
            .ToList();
    }

    private bool IsClosed(IList<Curve> curves)
    {
        // A single curve is never treated as closed.
        if (curves.Count() > 1)
            return curves.FirstOrDefault().GetEndPoint(0)
                .DistanceTo(curves.LastOrDefault().GetEndPoint(1)) < GeneralConsts.Epsilon;

        return false;
    }
    

    /// <summary>
    /// Keeps only the border curves whose two endpoints are both selected points, so a chain runs
    /// only along the highlighted part of the boundary.
    /// </summary>
    private IList<Curve> GetCurvesConnectedToPoints(IList<Curve> bordersToCheck, List<ITopoPoint> topoPoints)
    {
        var tree = _rectangleCreator.GetTree(topoPoints.Select(s => s.XYZPoint).ToList());
        return bordersToCheck
            .Where(x => IsConnectedToPoints(x, tree))
            .ToList();
    }

    private bool IsConnectedToPoints(Curve curve, RTree<XYZ> tree) =>
        Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .Count(x => IsInTree(x, tree)) == 2;

    /// <summary>
    /// The rectangle query narrows the candidates, and the Epsilon distance check then confirms an
    /// actual match.
    /// </summary>
    private bool IsInTree(XYZ point, RTree<XYZ> tree) =>
        tree.Intersects(_rectangleCreator.GetRectangle(point))
            .Any(x => x.DistanceTo(point) < GeneralConsts.Epsilon);

    /// <summary>
    /// A rough pre-filter: it collects, without duplicates, every border curve whose tree entry
    /// intersects the rectangle around any selected point. The exact endpoint test follows in
    /// GetCurvesConnectedToPoints.
    /// </summary>
    private IList<Curve> GetBordersToCheck(List<ITopoPoint> topoPoints, List<Curve> borders)
    {
        var borderTree = _rectangleCreator.GetTree(borders);
        var result = new HashSet<Curve>();
        foreach (var point in topoPoints)
        {
            var topoPointRect = _rectangleCreator.GetRectangle(point.XYZPoint);
            var intersected = borderTree.Intersects(topoPointRect);
            foreach (var border in intersected.Where(x => result.Contains(x) == false)) result.Add(border);
        }

        return result.ToList();
    }


    private IList<IList<Curve>> GetSetsOfCurvesFromCreases(IList<IHighlightElement> highlightedElements)
    {
        var highlightedCreases = highlightedElements.OfType<EnvCrease>();
        var lines = highlightedCreases.Select(s => s.Line).ToList();
        return GeomUtils.OrderCurves2(lines.Cast<Curve>().ToList());
    }

    private void Init(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        // PostAction is reset to None each time Start runs.
        _currentState.PostAction = PostAction.None;
    }
}
