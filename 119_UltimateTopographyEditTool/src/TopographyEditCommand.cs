/*
 * Sets the elevations of selected topography boundary points so they lie on a straight grade along
 * a chain of edges. Activate stores the active document, reads the selection and turns it into
 * ordered curve chains. It then interpolates a height for each interior joint from the chain's two
 * end heights, by length along the chain. The heights go to the profile editor, after which the
 * curve display is refreshed in a transaction and the view is redrawn. IsActive runs the same
 * selection checks, accepting either profile points or crease lines but not a mix.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
using RTree;
using Document = Autodesk.Revit.DB.Document;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class TopographyEditCommand : IToolActivator
{
    // 私有变量。
    private readonly IFaceCollector _faceCollector;
    private readonly ISegmentManager _segmentManager;
    private readonly IProfileEditor _profileEditor;
    private readonly ICurveIndex _curveIndex;
    private readonly IViewController _viewController;
    private readonly ISpatialIndexer _spatialIndexer;
    private readonly IToolContext _toolContext;
    /// <summary>
    /// Set only in Activate, and RefreshDisplay needs it, so the display refresh must not run
    /// before Activate has stored the document.
    /// </summary>
    private Document _document;

    // 构造函数。
    public TopographyEditCommand(IFaceCollector faceCollector, ISegmentManager segmentManager, IProfileEditor profileEditor, ICurveIndex curveIndex, IViewController viewController, ISpatialIndexer spatialIndexer, IToolContext toolContext)
    {
        _faceCollector = faceCollector;
        _segmentManager = segmentManager;
        _profileEditor = profileEditor;
        _curveIndex = curveIndex;
        _viewController = viewController;
        _spatialIndexer = spatialIndexer;
        _toolContext = toolContext;
    }

    public void Activate(UIApplication uiApplication)
    {
        InitialiseFields(uiApplication);
        var boundaries = GetBoundaries();
        var arrays = PatchArrays(boundaries);
        var patches = PatchLoops(arrays);
        // If no joint maps to a boundary point, nothing is edited and no refresh or transaction
        // takes place.
        if (patches.Count == 0)
        {
            return;
        }
        AddPatchToTinModel(patches);
        RefreshDisplay();
        RefreshView();
    }

    // 获取边界。
    private IList<IEditCommand> GetBoundaries()
    {
        return _faceCollector.GetSelectedBoundaries();
    }

    public bool IsActive()
    {
        var b = GetBoundaries();
        if (!b.Any())
        {
            return false;
        }
        // At most one of the two paths can succeed, since one rejects any crease line and the
        // other requires only crease lines.
        return CanBeExecutedWhenRegularBoundariesSelected(b) || CanBeExecutedWhenArbitraryLinesSelected(b);
    }

    private bool CanBeExecutedWhenRegularBoundariesSelected(IList<IEditCommand> b)
    {
        if (b.Any(x => x is CreaseLine))
        {
            return false;
        }

        // Every selected profile point must lie on the surface, and at least one open chain must
        // be buildable from the selection.
        var nb = b.OfType<IProfilePoint>().ToList();
        using (_profileEditor.CalculateUndirectedEdges().BeginTransaction())
        {
            if (!nb.All(x => GoodForPatching(x)))
            {
                return false;
            }
        }

        return CreateArraysFromBoundaries(b).Any();
    }

    private bool CanBeExecutedWhenArbitraryLinesSelected(IList<IEditCommand> b)
    {
        if (b.Any(x => !(x is CreaseLine)))
        {
            return false;
        }

        var l = b.OfType<CreaseLine>().Select(x => x.Line).ToList();
        if (!CanPatchWhenArbitraryLinesSelected(l))
        {
            return false;
        }
        return PatchingIsPossibleWhenSimpleLinesSelected(l);
    }

    private bool PatchingIsPossibleWhenSimpleLinesSelected(IList<Autodesk.Revit.DB.Line> l)
    {
        var orderedLoops = GeomUtils.OrderCurves2(l.Cast<Autodesk.Revit.DB.Curve>().ToList());
        // A chain needs at least two lines to have an interior joint whose height can be
        // interpolated.
        return orderedLoops.Any(x => x.Count > 1);
    }

    // 私有方法。
    private bool CanPatchWhenArbitraryLinesSelected(IList<Autodesk.Revit.DB.Line> l)
    {
        var curvesRtree = _spatialIndexer.BuildCurveTree2(l.Cast<Autodesk.Revit.DB.Curve>().ToList(), 0.001);
        foreach (var l2 in l)
        {
            foreach (var point in Enumerable.Range(0, 2).Select(((Autodesk.Revit.DB.Curve)l2).GetEndPoint).ToList())
            {
                var endPointRTree = _spatialIndexer.CreateBounds(point, 0.001);
                var matchedCurves = curvesRtree.Intersects(endPointRTree);
                // A line's own end counts as one match, so a count above two means three or more
                // lines meet at this end, a branch that cannot form a single chain. The box uses
                // 0.001, but contact is judged at 1e-5.
                if (matchedCurves.Count(x => IsConnectedToPoint(x, point)) > 2)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private bool IsConnectedToPoint(Autodesk.Revit.DB.Curve l, XYZ point)
    {
        return Enumerable.Range(0, 2).Select(l.GetEndPoint).Any(x => x.DistanceTo(point) < 1e-5);
    }

    private void RefreshView()
    {
        _viewController.Refresh();
    }

    private void RefreshDisplay()
    {
        // The curve index refresh runs inside its own started transaction, which Revit requires
        // for any change it makes to the document.
        using (var t = new Transaction(_document))
        {
            t.Start("UPDATE DISPLAY");
            _curveIndex.RefreshDisplay();
            t.Commit();
        }
    }

    private void AddPatchToTinModel(IList<(IProfilePoint, double)> patches)
    {
        // The two lists stay index-aligned, pairing each boundary with its height.
        var boundaries = patches.Select(x => x.Item1).ToList();
        var zAxises = patches.Select(x => x.Item2).ToList();
        _profileEditor.ApplyElevations(boundaries, zAxises);
    }

    private IList<(IProfilePoint, double)> PatchLoops(IList<IList<Autodesk.Revit.DB.Curve>> arrays)
    {
        return arrays.SelectMany(PatchLoop).ToList();
    }

    private IList<(IProfilePoint, double)> PatchLoop(IList<Autodesk.Revit.DB.Curve> curves)
    {
        // Fewer than two curves have no interior joint, so there is nothing to interpolate.
        if (curves.Count < 2)
        {
            return new List<(IProfilePoint, double)>();
        }

        var heightOfStart = curves.FirstOrDefault()?.GetEndPoint(0).Z ?? 0;
        var heightOfEnd = curves.LastOrDefault()?.GetEndPoint(1).Z ?? 0;
        var results = new List<(IProfilePoint, double)>();
        var lengths = curves.Select(GetCurveLength).ToList();

        var totalLength = lengths.Sum();
        var accumulatedLength = 0.0;
        // Only the end of each curve except the last is visited; the chain's two outer ends keep
        // their heights.
        for (var i = 0; i < curves.Count - 1; i++)
        {
            accumulatedLength += lengths[i];
            var point = curves[i].GetEndPoint(1);
            var bq = _segmentManager.GetBoundaryFromPoint(point);
            if (bq != null)
            {
                // This is a linear grade by length. With curve lengths 2, 3 and 5 (total 10) and
                // end heights 0 and 10, the two joints get 2 and 5. A joint that maps to no
                // boundary is skipped but still advances the accumulated length.
                var z = (heightOfStart + (heightOfEnd - heightOfStart) * accumulatedLength / totalLength);
                results.Add((bq, z));
            }
        }
        return results;
    }

    private double GetCurveLength(Autodesk.Revit.DB.Curve l)
    {
        // Length is the sum of the straight segments between tessellation points, so a curved edge
        // gets the length of its polyline approximation.
        var points = l.Tessellate().Select(x2 => x2).ToList();
        var length = 0.0;
        for (var i = 0; i < points.Count - 1; i++)
        {
            length += points[i].DistanceTo(points[i + 1]);
        }
        return length;
    }

    private IList<IList<Autodesk.Revit.DB.Curve>> PatchArrays(IList<IEditCommand> boundaries)
    {
        if (!boundaries.Any())
        {
            return new List<IList<Autodesk.Revit.DB.Curve>>();
        }
        // The first item picks the path; IsActive only passes selections that are all crease lines
        // or contain none.
        if (boundaries.FirstOrDefault() is CreaseLine)
        {
            return CreateLineArraysFromBoundaries(boundaries);
        }
        return CreateArraysFromBoundaries(boundaries);
    }

    private IList<IList<Autodesk.Revit.DB.Curve>> CreateArraysFromBoundaries(IList<IEditCommand> boundaries)
    {
        var selectedBoundaries = boundaries.OfType<IProfilePoint>().ToList();
        var hullCurves = _profileEditor.CalculateUndirectedEdges()
            .SelectMany(x => x)
            .ToList();
        // First keeps the hull edges that touch any selected point, then removes the edges whose
        // two ends are both selected points. The remaining edges are chained, and closed loops are
        // dropped.
        var hullArray = SeparateAndOrderCurves(selectedBoundaries, hullCurves);
        var orderedCurves = GeomUtils.OrderCurves2(SeparateAndOrderCurves(hullArray, selectedBoundaries));
        return orderedCurves.Where(IsLoopOpen).ToList();
    }

    private bool IsLoopClosed(IList<Autodesk.Revit.DB.Curve> x)
    {
        // A single curve is never closed; with more curves, the start of the first must be within
        // 1e-5 of the end of the last.
        return x.Count > 1 &&
            x.FirstOrDefault().GetEndPoint(0).DistanceTo(x.LastOrDefault().GetEndPoint(1)) < 1e-5;
    }

    private bool IsLoopOpen(IList<Autodesk.Revit.DB.Curve> x)
    {
        return !IsLoopClosed(x);
    }

    private IList<Autodesk.Revit.DB.Curve> SeparateAndOrderCurves(IList<Autodesk.Revit.DB.Curve> hullArray, List<IProfilePoint> boundaries)
    {
        var pointsRtree = _spatialIndexer.BuildCurveTree2(boundaries.Select(x => x.GetPoint()).ToList(), 0.001);
        return hullArray.Where(x => !IsConnectedToPointsOnRTree(x, pointsRtree)).ToList();
    }

    private bool IsConnectedToPointsOnRTree(Autodesk.Revit.DB.Curve curve, RTree<XYZ> pointsRtree)
    {
        var endPoints = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
        var rTreeFetchedPoints = endPoints.Where(x => IsInTolerance(x, pointsRtree)).ToList();
        // Both ends must match a selected point within 0.001 for the curve to be removed; a curve
        // with only one matching end is kept.
        return rTreeFetchedPoints.Count == 2;
    }

    private bool IsInTolerance(XYZ endPoint, RTree<XYZ> pointsRTree)
    {
        // The box query can return points near its corners that are farther than 0.001 away, so
        // the distance test trims the result to a true radius.
        return pointsRTree.Intersects(_spatialIndexer.CreateBounds(endPoint, 0.001)).Any(x => x.DistanceTo(endPoint) < 0.001);
    }

    private IList<Autodesk.Revit.DB.Curve> SeparateAndOrderCurves(List<IProfilePoint> boundaries, List<Autodesk.Revit.DB.Curve> curves)
    {
        var rTree = _spatialIndexer.BuildCurveTree2(curves, 0.001);
        // The set drops curves found near more than one selected point, so each curve appears
        // once.
        var resultSet = new HashSet<Autodesk.Revit.DB.Curve>();
        foreach (var p in boundaries)
        {
            var rect = _spatialIndexer.CreateBounds(p.GetPoint(), 0.001);
            var matchedCurves = rTree.Intersects(rect);
            foreach (var item in matchedCurves.Where(x => !resultSet.Contains(x)).ToList())
            {
                resultSet.Add(item);
            }
        }
        return resultSet.ToList();
    }

    private IList<IList<Autodesk.Revit.DB.Curve>> CreateLineArraysFromBoundaries(IList<IEditCommand> boundaries)
    {
        var x = boundaries.OfType<CreaseLine>();
        var lines = x.Select(a => a.Line).ToList();
        // Unlike the profile-point path, these chains are not filtered for closed loops, so a
        // closed loop of crease lines is also interpolated.
        var orderedLoops = GeomUtils.OrderCurves2(lines.Cast<Autodesk.Revit.DB.Curve>().ToList());
        return orderedLoops;
    }

    private void InitialiseFields(UIApplication uiApplication)
    {
        _document = uiApplication.ActiveUIDocument.Document;
        _toolContext.ApplyState(CommandId.None);
    }

    private bool GoodForPatching(IProfilePoint n)
    {
        return _profileEditor.ContainsSurfacePoint(n.GetPoint());
    }
}
