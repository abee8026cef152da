/*
 * Interpolates the elevations of topography points that sit on the inside joints of chains of
 * curves. The chains come either from highlighted creases or from border curves between
 * highlighted boundary points. IsAvailable decides whether the current highlight qualifies. Start
 * then runs in order: Init stores the document, the highlight is turned into ordered curve sets,
 * each inner joint gets an elevation from its flat distance along its chain, and the points are
 * moved. After that, preview creases are refreshed inside a transaction and an undo step is
 * recorded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SplitLinesInterpolatorNS
{
    class SplitLinesInterpolator : ISplitLinesInterpolator
    {
        private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly ITopoManager _topoManager;
        private readonly ICreaseManager _creaseManager;
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly IRectangleCreator _rectangleCreator;
        private readonly ICurrentState _currentState;
        /// <summary>
        /// Set by Init at each Start; UpdatePreviewCreases opens its transaction on this document,
        /// so Init must run first.
        /// </summary>
        private Document _doc;
        public SplitLinesInterpolator(
            IHighlightedTopoElementsManager highlightedTopoElementsManager,
            ITopoPointsCollector topoPointsCollector,
            ITopoManager topoManager,
            ICreaseManager creaseManager,
            IUndoRedoManager undoRedoManager,
            IRectangleCreator rectangleCreator,
            ICurrentState currentState)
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
        /// Returns without changes or an undo entry when nothing is highlighted or no set yields a
        /// point to move.
        /// </summary>
        public void Start(UIApplication uiApp)
        {
            Init(uiApp);

            var highlightedElements = GetHighlightedElements();
            if (!highlightedElements.Any())
                return;
            var setsOfCurves = GetSetsOfCurves(highlightedElements);
            var pointsWithElevation = GetPointsWithElevationsFomSets(setsOfCurves);

            if (!pointsWithElevation.Any())
                return;
            ChangePointsElevation(pointsWithElevation);

            UpdatePreviewCreases();
            AddToUndo();
        }

        private IList<IHighlightElement> GetHighlightedElements()
        {
            return _highlightedTopoElementsManager.GetHighlightedElements();
        }

        /// <summary>
        /// True when the highlight is made only of creases that form chains without branches and
        /// include a chain of two or more lines. It is also true when every highlighted point lies
        /// on the boundary and those points give at least one open border chain.
        /// </summary>
        public bool IsAvailable()
        {
            var highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();
            if (!highlightedElements.Any())
                return false;
            return AllAreConnectedSetsOfCreases(highlightedElements) || AllAreBoundaryPoints(highlightedElements);
        }

        /// <summary>
        /// Any crease in the highlight disqualifies it. After the boundary test, at least one open
        /// chain of border curves must join the selected points.
        /// </summary>
        private bool AllAreBoundaryPoints(IList<IHighlightElement> highlightedElements)
        {
            if (highlightedElements.Any(x => x is EnvCrease))
                return false;
            var highlightedPoints = highlightedElements.OfType<ITopoPoint>().ToList();
            using (var pointsRTree = _topoManager.GetTopoElement().InitPointsTree())
            {
                if (!highlightedPoints.All(x => _topoManager.IsBoundaryPoint(x.XYZPoint)))
                    return false;
            }
            return GetSetsOfCurvesFromBoundaryTopoPoints(highlightedElements).Any();
        }

        /// <summary>
        /// Every highlighted element must be a crease. The lines are first checked for branching,
        /// then grouped into chains.
        /// </summary>
        private bool AllAreConnectedSetsOfCreases(IList<IHighlightElement> highlightedElements)
        {
            if (highlightedElements.Any(x => !(x is EnvCrease)))
                return false;
            var selectedCreases = highlightedElements.OfType<EnvCrease>();
            var selectedLines = selectedCreases.Select(s => s.Line).ToList();
            if (!CheckLines(selectedLines))
                return false;
            return DoesAnySetContainMoreThanOneCurve(selectedLines);
        }

        /// <summary>
        /// OrderCurves2 groups curves into connected sets; a set of one curve has no inner joint to
        /// interpolate.
        /// </summary>
        private bool DoesAnySetContainMoreThanOneCurve(IList<Line> lines)
        {
            var orderedCurves = GeomUtils.OrderCurves2(lines.Cast<Curve>().ToList());
            return orderedCurves.Any(x => x.Count > 1);
        }

        /// <summary>
        /// Returns false as soon as some endpoint is shared, within DOUBLE_ERROR, by more than two
        /// selected lines, which would be a branch. For example, three lines meeting at one point
        /// give a count of 3 there. The rectangle query only narrows the candidates, and IsEndPoint
        /// confirms the exact match.
        /// </summary>
        private bool CheckLines(IList<Line> lines)
        {
            Rectangle boundRect;
            bool wasClosed;
            var tree = _rectangleCreator.GetTree(lines.Cast<Curve>().ToList());
            foreach (var line in lines)
                foreach (var point in Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList())
                {
                    boundRect = _rectangleCreator.GetRectangle(point);
                    if (tree.Intersects(boundRect).Count(x => IsEndPoint(x, point)) <= 2)
                        continue;
                    wasClosed = false;
                    return wasClosed;
                }
            wasClosed = true;
            return wasClosed;
        }

        private bool IsEndPoint(Curve curve, XYZ point)
        {
            var wasCalculated = Enumerable.Range(0, 2)
                .Select(curve.GetEndPoint)
                .Any(x => x.DistanceTo(point) < Constants.DOUBLE_ERROR);
            return wasCalculated;
        }

        private void AddToUndo()
        {
            _undoRedoManager.AddToUndo();
        }

        /// <summary>
        /// Revit allows crease updates only inside an open transaction, so the refresh is wrapped
        /// and committed here.
        /// </summary>
        private void UpdatePreviewCreases()
        {
            using (var t = new Transaction(_doc))
            {
                t.Start("Update preview creases");
                _creaseManager.UpdatePreviewCreases();
                t.Commit();
            }
        }

        /// <summary>
        /// Splits the pairs into two lists whose indexes match, so the i-th elevation belongs to
        /// the i-th point.
        /// </summary>
        private void ChangePointsElevation(IList<(ITopoPoint, double)> pointsWithElevation)
        {
            var topoPoints = pointsWithElevation.Select(s => s.Item1).ToList();
            var newElevations = pointsWithElevation.Select(s => s.Item2).ToList();
            _topoManager.ChangePointsElevationIndividually(topoPoints, newElevations);
        }

        private IList<(ITopoPoint, double)> GetPointsWithElevationsFomSets(IList<IList<Curve>> sets)
        {
            return sets.SelectMany(GetPointsWithElevations).ToList();
        }

        /// <summary>
        /// Start and end elevations are taken from the first curve's start and the last curve's
        /// end, and they stay fixed. Each inner joint, the end of every curve except the last, gets
        /// a value by linear interpolation over cumulative flat length. Example: flat lengths 2, 3
        /// and 5 (total 10) with start Z 0 and end Z 10 give the first joint Z 2 and the second Z
        /// 5.
        /// </summary>
        private IList<(ITopoPoint, double)> GetPointsWithElevations(IList<Curve> curves)
        {
            // A single curve has no inner joint, so it contributes nothing.
            if (curves.Count() < 2)
                return new List<(ITopoPoint, double)>();
            var startElevation = curves.FirstOrDefault()?.GetEndPoint(0).Z ?? 0;
            var endElevation = curves.LastOrDefault()?.GetEndPoint(1).Z ?? 0;
            var result = new List<(ITopoPoint, double)>();

            var lengthsToAll = curves.Select(GetFlatLength).ToList();
            var lengthOfWholeSet = lengthsToAll.Sum(x => x);
            double lengthFromStart = 0;

            for (var i = 0; i < curves.Count - 1; i++)
            {
                lengthFromStart += lengthsToAll[i];
                var point = curves[i].GetEndPoint(1);
                // A joint with no matching topography point is skipped, but its length still
                // counts toward the following joints.
                var ptPoint = _topoPointsCollector.GetTopoPointByPoint(point);
                if (ptPoint == null)
                    continue;

                var wantedElevation = startElevation + (endElevation - startElevation) * lengthFromStart / lengthOfWholeSet;
                result.Add((ptPoint, wantedElevation));
            }
            return result;
        }

        /// <summary>
        /// Measures length in plan only. The tessellated points are sent through SetElevation(0),
        /// and the distances between neighbouring points are summed. A line sloping 3 across and 4
        /// up therefore counts as 3.
        /// </summary>
        private double GetFlatLength(Curve curve)
        {
            var pointsToTessellate = curve.Tessellate();
            var projectedPoints = pointsToTessellate.Select(s => s.SetElevation(0)).ToList();
            double result = 0;

            for (var i = 0; i < projectedPoints.Count - 1; i++)
            {
                result += projectedPoints[i].DistanceTo(projectedPoints[i+1]);
            }
            
            return result;
        }

        /// <summary>
        /// Only the first element decides which path is taken; IsAvailable rejects a mix of creases
        /// and points.
        /// </summary>
        private IList<IList<Curve>> GetSetsOfCurves(IList<IHighlightElement> highlightedElements)
        {
            if (!highlightedElements.Any())
                return new List<IList<Curve>>();
            if (highlightedElements.FirstOrDefault() is EnvCrease)
                return GetSetsOfCurvesFromCreases(highlightedElements);
            return GetSetsOfCurvesFromBoundaryTopoPoints(highlightedElements);
        }

        /// <summary>
        /// Border curves are first narrowed to those near a selected point. Then only curves with
        /// both ends on selected points are kept, and these are chained. Closed loops are dropped,
        /// since they have no separate start and end elevations to interpolate between.
        /// </summary>
        private IList<IList<Curve>> GetSetsOfCurvesFromBoundaryTopoPoints(IList<IHighlightElement> highlightedElements)
        {
            var topoPoints = highlightedElements.OfType<ITopoPoint>().ToList();
            var borders = _topoManager.GetBorders();
            var bordersCurves = borders.SelectMany(s => s).ToList();
            var bordersToCheck = GetBordersToCheck(topoPoints, bordersCurves);
            var filteredBorders = GetCurvesConnectedToPoints(bordersToCheck, topoPoints);
            var orderedCurves = GeomUtils.OrderCurves2(filteredBorders);
            return orderedCurves.Where(x => !IsClosed(x)).ToList();
        }

        /// <summary>
        /// A single curve is never treated as closed, even if its ends meet.
        /// </summary>
        private bool IsClosed(IList<Curve> curves)
        {
            return curves.Count() > 1 && curves.FirstOrDefault().GetEndPoint(0).DistanceTo(curves.LastOrDefault().GetEndPoint(1)) < Constants.DOUBLE_ERROR;
        }

        private IList<Curve> GetCurvesConnectedToPoints(IList<Curve> bordersToCheck, List<ITopoPoint> topoPoints)
        {
            var tree = _rectangleCreator.GetTree(topoPoints.Select(s => s.XYZPoint).ToList());
            return bordersToCheck.Where(x => IsConnectedToPoints(x, tree)).ToList();
        }

        /// <summary>
        /// A curve counts as connected only when both of its endpoints match selected points; one
        /// matching end is not enough.
        /// </summary>
        private bool IsConnectedToPoints(Curve curve, RTree<XYZ> tree)
        {
            var count = Enumerable.Range(0, 2).Select(curve.GetEndPoint).Count(x => IsInTree(x, tree));
            return count == 2;
        }
        /// <summary>
        /// The rectangle query returns only nearby candidates, and the distance check against
        /// DOUBLE_ERROR confirms an actual match.
        /// </summary>
        private bool IsInTree(XYZ point, RTree<XYZ> tree)
        {
            return tree.Intersects(_rectangleCreator.GetRectangle(point)).Any(x => x.DistanceTo(point) < Constants.DOUBLE_ERROR);
        }

        /// <summary>
        /// Collects every border curve that the RTree reports as intersecting the rectangle around
        /// any selected point. The HashSet keeps each curve once, even when it is near several
        /// points.
        /// </summary>
        private IList<Curve> GetBordersToCheck(List<ITopoPoint> topoPoints, List<Curve> borders)
        {
            var result = new HashSet<Curve>();
            var tree = _rectangleCreator.GetTree(borders);
            foreach (var point in topoPoints)
            {
                var rectangle = _rectangleCreator.GetRectangle(point.XYZPoint);
                var curves = tree.Intersects(rectangle);
                var unfilteredCurves = curves.Where(x => result.Contains(x) == false);
                var resultOfFiltering = unfilteredCurves.ToList();
               foreach(var curve in resultOfFiltering)
                   result.Add(curve);
            }
            return result.ToList();
        }

        /// <summary>
        /// Each connected group of selected crease lines becomes one ordered set, in the order
        /// OrderCurves2 returns.
        /// </summary>
        private IList<IList<Curve>> GetSetsOfCurvesFromCreases(IList<IHighlightElement> highlightedElements)
        {
            var selectedCreases = highlightedElements.OfType<EnvCrease>();
            var selectedLines = selectedCreases.Select(s => s.Line).ToList();
            return GeomUtils.OrderCurves2(selectedLines.Cast<Curve>().ToList());
        }
        

        private void Init(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
            // Sets the post action to Nothing before any changes are made.
            _currentState.PostAction = PostAction.Nothing;
        }
    }
}
