/*
 * Coordinates edits to one active topography element, a wrapper over a Revit TopographySurface or
 * Toposolid, and keeps the topo point collector's spatial index in step with it. Create must run
 * first: it captures the active document, seeds the collector and subscribes to the element's
 * VerticesChanged event, which is re-raised to this class's own subscribers. Elevation and move
 * edits change the element first, then remove and re-add the affected points in the collector and
 * reset each point's in-topo state inside a transaction. When adding or moving points reports
 * points outside the boundary, a message is posted; if it reports deleted creases, the element is
 * rebuilt and the operation is run again on the new element.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;

using System;
using System.Collections.Generic;
using System.Linq;
using XYZComparerNS;
using ToposolidElementFactoryNS;
using FinishTopoCreatorFactoryNS;
using SplitTopoRebuilderNS;
using MainSelectionProviderNS;
using CreaseManagerNS;
using RectangleCreatorNS;
using ViewEntitiesNS.MainViewModelManagerNS;
using MainPropertiesNS.PropertiesManagerNS;
using Common.DTO.TopoElementNS;
using Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using IoC;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TopoPointsCollectorNS;
using HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using Autodesk.Revit.DB.Events;
using CurveSelfIntersectorCheckerNS;
using FailureProcessorsNS.TopoFailurePrePocessorNS;
using Messages.PointsOutsideTheBoundaryMessageNS;
using SkecthPreviewCreatorNS;
using PointsFromCurveExtractorNS;
using TopoPointNS;
using TopoPointNS.TopoPointsDeleterNS;
using TopoPointNS.TopoPointsFactoryNS;

internal class TopoManager : ITopoManager
{
    private readonly IHighlightedTopoElementsManager _highlightedTopoElementsManager;
    private readonly ITopoPointsCollector _topoPointsCollector;
    private readonly ITopoFailurePreProccesors _topoFailurePreProccesors;
    private readonly IPointsOutsideTheBoundaryMessage _pointsOutsideTheBoundaryMessage;
    private readonly ISplitTopoRebuilder _splitTopoRebuilder;
    private readonly IToposolidElementCreator _toposolidElementCreator;
    private readonly ICurveSelfIntersectorChecker _curveSelfIntersectorChecker;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly ICreaseManager _creaseManager;
    private readonly IRectangleCreator _rectangleCreator;
    private readonly ITopoPointsFactory _topoPointsFactory;
    private readonly ITopoPointsDeleter _topoPointsDeleter;

    /// <summary>
    /// Document, UI document and UI application are only assigned in Create, so members that touch
    /// them need Create to have run first.
    /// </summary>
    private Document _doc;
    private UIDocument _uiDoc;

    /// <summary>
    /// Current topo element; replace it only through SetNewTopoElementAndUnLinkOld so the
    /// VerticesChanged subscription follows the element.
    /// </summary>
    private ITopoElement _topoElem;
    private UIApplication _uiApp;

    public TopoManager(IHighlightedTopoElementsManager highlightedTopoElementsManager, ITopoPointsCollector topoPointsCollector, ITopoFailurePreProccesors topoFailurePreProccesors, IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage, ISplitTopoRebuilder splitTopoRebuilder, IFinishTopoCreatorFactory finishTopoCreatorFactory, IToposolidElementCreator toposolidElementCreator, ICurveSelfIntersectorChecker curveSelfIntersectorChecker, IRTreeXYZComparer rTreeXyzComparer, ICreaseManager creaseManager, IRectangleCreator rectangleCreator, ITopoPointsFactory topoPointsFactory, ITopoPointsDeleter topoPointsDeleter)
    {
        _highlightedTopoElementsManager = highlightedTopoElementsManager;
        _splitTopoRebuilder = splitTopoRebuilder;
        _creaseManager = creaseManager;
        _topoFailurePreProccesors = topoFailurePreProccesors;
        _rTreeXyzComparer = rTreeXyzComparer;
        _topoPointsCollector = topoPointsCollector;
        _curveSelfIntersectorChecker = curveSelfIntersectorChecker;
        _rectangleCreator = rectangleCreator;
        _toposolidElementCreator = toposolidElementCreator;
        _pointsOutsideTheBoundaryMessage = pointsOutsideTheBoundaryMessage;
        _topoPointsFactory = topoPointsFactory;
        _topoPointsDeleter = topoPointsDeleter;
    }

    #region Init

    /// <summary>
    /// The collector is seeded before the element is linked. The type id comes from the current
    /// properties, or InvalidElementId when the properties manager has none.
    /// </summary>
    public void Create(UIApplication uiApp, ITopoElement topoElem)
    {
        _uiApp = uiApp;
        _doc = uiApp.ActiveUIDocument.Document;
        _uiDoc = uiApp.ActiveUIDocument;
        _topoPointsCollector.SetElement(topoElem, true);

        _highlightedTopoElementsManager.Init(_doc);

        var topoPropertiesManager = IoCContainer.ResolveMain<IPropertiesManager>();

        // Must come before the SetTypeId call below, which acts on _topoElem.
        SetNewTopoElementAndUnLinkOld(topoElem);

        _topoElem.SetTypeId(topoPropertiesManager.GetCurrentProperties()?.TypeId ?? ElementId.InvalidElementId);
    }

    /// <summary>
    /// Detaches the handler from the previous element so it no longer forwards vertex changes; the
    /// null check covers the first call, when there is no previous element.
    /// </summary>
    private void SetNewTopoElementAndUnLinkOld(ITopoElement topoElem)
    {
        if (_topoElem != null)
            _topoElem.VerticesChanged -= OnVerticesChanged;

        _topoElem = topoElem;

        _topoElem.VerticesChanged += OnVerticesChanged;
    }

    /// <summary>
    /// Forwards the element's changed vertex list unchanged; with no subscribers nothing happens.
    /// </summary>
    private void OnVerticesChanged(IList<XYZ> obj)
    {
        VerticesChanged?.Invoke(obj);
    }

    #endregion

    #region 3D Edit

    /// <summary>
    /// Points whose elevation already matches are filtered out first, and an empty result stops
    /// here. The rest go through the element, get their vertical offset applied, have the elevation
    /// shown in the window and are then removed from and re-added to the collector, so its index
    /// reflects the new heights.
    /// </summary>
    public void ChangePointsElevationIndividually(IList<ITopoPoint> points, IList<double> elevations)
    {
        var (allChangedPointsElevation, allChangedElevations) = GetPointsWithChangedElevations(points, elevations);

        if (!allChangedPointsElevation.Any())
            return;

        ChangePointsElevationInTopo(allChangedPointsElevation, allChangedElevations);
        ResetPointsForPointsWithNewElevation(allChangedPointsElevation, allChangedElevations);
        _highlightedTopoElementsManager.SetElevationToWindow();
        RemovePointsFromRtree(allChangedPointsElevation.ToList());
        AddPointsToRtree(allChangedPointsElevation);
    }

    /// <summary>
    /// Points and elevations are paired by index, so elevations needs at least as many entries as
    /// points. A point is kept only if its Z differs from the target by 0.01 or more: Z 10.000 with
    /// target 10.005 is skipped, with 10.02 it is kept. Both returned lists stay index-aligned.
    /// </summary>
    private (IList<ITopoPoint>, IList<double>) GetPointsWithChangedElevations(IList<ITopoPoint> points,
        IList<double> elevations)
    {
        List<ITopoPoint> allChangedPointsElevation = new();
        List<double> allChangedElevations = new();
        double elevation;

        for (int i = 0; i < points.Count; i++)
        {
            var point = points[i];
            elevation = elevations[i];

            if (Math.Abs(point.XYZPoint.Z - elevation) < 0.01)
                continue;

            allChangedPointsElevation.Add(point);
            allChangedElevations.Add(elevation);
        }

        return (allChangedPointsElevation, allChangedElevations);
    }

    /// <summary>
    /// Repeats the single elevation once per point, for example three points at 5.0 give [5.0, 5.0,
    /// 5.0], then delegates so unchanged points are filtered the same way.
    /// </summary>
    public void ChangePointsElevation(IList<ITopoPoint> points, double elevation)
    {
        List<double> allChangedElevations;

        {
            allChangedElevations = Enumerable.Range(0, points.Count)
                .Select((_) => elevation).ToList();

            ChangePointsElevationIndividually(points, allChangedElevations);
        }
    }

    /// <summary>
    /// With an invalid element the topo change is skipped, but the caller still resets the points
    /// and updates the collector.
    /// </summary>
    private void ChangePointsElevationInTopo(IList<ITopoPoint> points, IList<double> elevations)
    {
        if (!IsTopoValid())
            return;

        _topoElem.ChangePointsElevation(points, elevations);
    }

    #endregion

    #region Move

    /// <summary>
    /// Points shared by several highlighted elements appear more than once in the flattened list;
    /// Distinct removes repeated entries so a point is not moved twice.
    /// </summary>
    public bool MoveHighlightedTopoElements(XYZ vector)
    {
        var highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();

        var distinctPoints = highlightedElements.SelectMany(s => s.GetTopoPoints()).Distinct();

        var points = distinctPoints.ToList();

        return MovePoints(points, vector);
    }

    /// <summary>
    /// Returns false for a zero vector, an empty list or a move that the boundary message turns
    /// down. Crease lines are read before the move because rebasing needs their pre-move endpoints.
    /// Triangulation elements skip crease rebasing.
    /// </summary>
    public bool MovePoints(IList<ITopoPoint> points, XYZ vector)
    {
        if (vector.IsZeroLength())
            return false;

        if (!points.Any())
            return false;

        var oldCreaseLines = _creaseManager.GetCreasesAsLines();

        var success = MovePointsInTopo(points, vector);

        if (!success)
            return false;

        RemovePointsFromRtree(points.ToList());

        if (_topoElem is not TriangulationTopoElement)
            RebaseCreasesAfterMove(oldCreaseLines, points, vector);

        AddPointsToRtree(points);
        _highlightedTopoElementsManager.SetElevationToWindow();
        ResetPointsForPointsWithNewAddedElevation(points, vector);

        return true;
    }

    /// <summary>
    /// Keys are the points' XYZPoint shifted back by the move vector, values the XYZPoint itself:
    /// with vector (1,0,0) a point at (5,2,0) gets key (4,2,0). Points must have distinct
    /// positions, since ToDictionary throws on a duplicate key. Rebased lines are inserted with
    /// addPoints false, so no new topo points are created.
    /// </summary>
    private void RebaseCreasesAfterMove(IList<Line> iniCreases, IList<ITopoPoint> points, XYZ vector)
    {
        var transform = Transform.CreateTranslation(vector.Negate());
        var pointsDict = points.Select(s => s.XYZPoint).ToDictionary(s => transform.OfPoint(s), s => s);
        List<XYZ> pointsToCheck = pointsDict.Select(s => s.Key).ToList();
        var cur = GetCreasesToCheckAfterMove(iniCreases, pointsToCheck);

        var rebasedCurves = RebaseLinesToNewPoints(cur, pointsDict);

        InsertCurvesAsCreases(rebasedCurves.Cast<Curve>().ToList(), false);
    }

    /// <summary>
    /// An R-tree of the creases gives candidates near each old position; only those with an
    /// endpoint within 0.01 of it are kept. The HashSet stops a crease touching two moved points
    /// from being listed twice. Only Line results are returned.
    /// </summary>
    private IList<Line> GetCreasesToCheckAfterMove(IList<Line> iniCreases, IList<XYZ> points)
    {
        var tree = _rectangleCreator.GetTree(iniCreases.Cast<Curve>().ToList());

        HashSet<Curve> result = new();

        foreach (var point in points)
        {
            var rect = _rectangleCreator.GetRectangle(point);

            List<Curve> values = tree.Intersects(rect);

            foreach (var curve in values.Where(x => !result.Contains(x)).Where(curve => IsCurvesEndPoint(curve, point)).ToList())
            {
                if (!result.Contains(curve))
                    result.Add(curve);
            }
        }

        return result.OfType<Line>().ToList();
    }

    /// <summary>
    /// Checks both endpoints, index 0 and 1, against a 0.01 tolerance.
    /// </summary>
    private bool IsCurvesEndPoint(Curve curve, XYZ point)
    {
        return Enumerable.Range(0, 2).Select(curve.GetEndPoint).Any(x => x.DistanceTo(point) < 0.01);
    }

    /// <summary>
    /// The tree is built over the old positions (dictionary keys); lines for which the rebase
    /// returns null are dropped.
    /// </summary>
    private IList<Line> RebaseLinesToNewPoints(IList<Line> iniCreases, Dictionary<XYZ, XYZ> pointsDict)
    {
        var tree = _rectangleCreator.GetTree(pointsDict.Select(s => s.Key).ToList());
        var result = iniCreases.Select(s => RebaseLineToNewPoints(s, tree, pointsDict))
            .Where(x => x != null).ToList();
        return result;
    }

    /// <summary>
    /// An endpoint within 0.01 of an old position is replaced by that point's moved position; other
    /// endpoints stay. Example: line (0,0,0)-(4,0,0) with old point (4,0,0) now at (4,3,0) becomes
    /// (0,0,0)-(4,3,0).
    /// </summary>
    private Line RebaseLineToNewPoints(Line line, RTree.RTree<XYZ> tree, Dictionary<XYZ, XYZ> pointsDict)
    {
        var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();

        List<XYZ> resPoints = new();

        foreach (var iniPoint in endPoints)
        {
            var rectangle = _rectangleCreator.GetRectangle(iniPoint);

            XYZ resultPoint = tree.Intersects(rectangle).FirstOrDefault(x => x.DistanceTo(iniPoint) < 0.01);

            if (resultPoint is null)
                resPoints.Add(iniPoint);
            else
                resPoints.Add(pointsDict[resultPoint]);
        }

        if (resPoints.Count != 2)
            return null;
        // Endpoints closer than 0.005 give null instead of a line, since Revit's Line.CreateBound
        // rejects lines that are too short.
        if (resPoints[0].DistanceTo(resPoints[1])<0.005)
            return null;

        return Line.CreateBound(resPoints[0], resPoints[1]);
    }

    /// <summary>
    /// An invalid element counts as success. After the move, the failure preprocessor tells whether
    /// points fell outside the boundary.
    /// </summary>
    private bool MovePointsInTopo(IList<ITopoPoint> points, XYZ vector)
    {
        if (!IsTopoValid())
            return true;

        _topoElem.MovePoints(points, vector);

        if (_topoFailurePreProccesors.IsMessagePostingNeeded)
            return PostMessageMovePoints(points, vector);

        return true;
    }

    /// <summary>
    /// Posts the boundary message with the failing points. If it reports no deleted creases the
    /// move is reported as failed; otherwise the element is rebuilt by the split rebuilder, swapped
    /// in and the move is run again. True is returned whatever the retry does.
    /// </summary>
    private bool PostMessageMovePoints(IList<ITopoPoint> points, XYZ vector)
    {
        List<XYZ> pointsXYZ = points.Select(s => s.XYZPoint).ToList();

        AddXYZToTopo(pointsXYZ);

        bool hasDeletedCreases = _pointsOutsideTheBoundaryMessage.Post(_doc, _topoFailurePreProccesors.FailingPoints);

        if (!hasDeletedCreases)
            return false;

        var newTopoElem = RecreateTopoElem();

        SetNewTopoElementAndUnLinkOld(newTopoElem);

        MovePointsInTopo(points, vector);

        return true;
    }

    #endregion

    #region Delete

    /// <summary>
    /// Deletes the points through the element; if the element refuses, the whole element is deleted
    /// along with the points. Highlights are then cleared and the highlight manager is
    /// re-initialised on the document.
    /// </summary>
    public void DeletePoints(IList<ITopoPoint> topoPoints)
    {
        DeleteNotCornerPoints(topoPoints);

        UnhighlightPoints();
        _highlightedTopoElementsManager.Init(_doc);
    }

    /// <summary>
    /// Clears the highlighted set once inside a named transaction and once more after it commits.
    /// </summary>
    private void UnhighlightPoints()
    {
        using (var t = new Transaction(_doc))
        {
            t.Start("Unhighlight points");

            _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());

            t.Commit();
        }

        _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
    }

    /// <summary>
    /// DeletePointsAndCheckForDeleting returns true on success or an empty list; false means the
    /// element refused the deletion, so the element itself goes too.
    /// </summary>
    private void DeleteNotCornerPoints(IList<ITopoPoint> topoPoints)
    {
        if (DeletePointsAndCheckForDeleting(topoPoints))
            return;

        DeleteTopoAndPoints(topoPoints);
    }

    private void DeleteTopoAndPoints(IList<ITopoPoint> topoPoints)
    {
        DeleteTopo();
        DeleteTopoPoints(topoPoints);
        RemovePointsFromRtree(topoPoints);
    }

    private void DeleteTopo()
    {
        if (!IsTopoExist())
            return;

        _topoElem.DeleteElem(_doc);
    }

    /// <summary>
    /// False for null, InvalidElementId, an id with no element in the document, or an element that
    /// is no longer a valid object.
    /// </summary>
    private bool IsIdValid(ElementId id)
    {
        if (id == null || id.Equals(ElementId.InvalidElementId))
            return false;

        var elem = _doc.GetElement(id);

        if (elem is null)
            return false;

        return elem.IsValidObject;
    }

    #endregion

    #region Add

    /// <summary>
    /// With no valid element the points are used to try to create one; otherwise they are added to
    /// the existing element. An empty list does nothing.
    /// </summary>
    public void AddTopoPointsToTopo(IList<ITopoPoint> points)
    {
        if (!points.Any())
            return;

        if (!IsTopoValid())
        {
            TryToCreateNewTopo(points);
            return;
        }

        AddPointsToExistTopo(points);
    }

    /// <summary>
    /// SortPoints registers the accepted points in the collector; rejected point elements are
    /// deleted. All collector points, not only the new ones, are then passed to the element to
    /// create it.
    /// </summary>
    private void TryToCreateNewTopo(IList<ITopoPoint> points)
    {
        IList<ITopoPoint> pointsToAdd;

        var (correctPoints, incorrectPoints) = SortPoints(points);

        {
            DeleteTopoPoints(incorrectPoints);
            var allPoints = _topoPointsCollector.GetAllPoints();

            pointsToAdd = allPoints;

            _topoElem.TryToCreateNewElem(pointsToAdd);
        }
    }

    /// <summary>
    /// Accepted points' positions are added to the element and rejected point elements are deleted;
    /// a flagged boundary failure then goes to PostMessageAddPoints.
    /// </summary>
    private void AddPointsToExistTopo(IList<ITopoPoint> points)
    {
        var (correctPoints, incorrectPoints) = SortPoints(points);

        var xyz = correctPoints.Select(s => s.XYZPoint).ToList();

        DeleteTopoPoints(incorrectPoints);
        AddXYZToTopo(xyz);

        if (_topoFailurePreProccesors.IsMessagePostingNeeded)
            PostMessageAddPoints(correctPoints);
    }

    /// <summary>
    /// An empty list leaves the element untouched.
    /// </summary>
    private void AddXYZToTopo(List<XYZ> xyzes)
    {
        if (!xyzes.Any())
            return;

        _topoElem.AddPointsMain(xyzes);
    }

    /// <summary>
    /// The points are taken out of the collector first, since SortPoints already registered them.
    /// Without deleted creases the point elements are deleted; otherwise the element is rebuilt and
    /// AddTopoPointsToTopo runs again, which sorts and registers the points anew and can post the
    /// message again.
    /// </summary>
    private void PostMessageAddPoints(IList<ITopoPoint> pointsToAdd)
    {
        _topoPointsCollector.Remove(pointsToAdd);

        var hasDeletedCreases = _pointsOutsideTheBoundaryMessage.Post(_doc, _topoFailurePreProccesors.FailingPoints);

        if (!hasDeletedCreases)
        {
            DeleteTopoPoints(pointsToAdd);
            return;
        }

        var newTopoElem = RecreateTopoElem();

        SetNewTopoElementAndUnLinkOld(newTopoElem);

        AddTopoPointsToTopo(pointsToAdd);
    }

    private ITopoElement RecreateTopoElem()
    {
        return _splitTopoRebuilder.Rebuild(_topoElem);
    }

    /// <summary>
    /// Points are processed in ascending Z, and each accepted point is added to the collector at
    /// once, so CanBeAdded for later points in the same batch already sees the earlier accepted
    /// ones.
    /// </summary>
    private (List<ITopoPoint>, List<ITopoPoint>) SortPoints(IList<ITopoPoint> points)
    {
        List<ITopoPoint> correctPoints = new();
        List<ITopoPoint> incorrectPoints = new();

        foreach (var point in points.OrderBy(x => x.XYZPoint.Z).ToList())
        {
            if (_topoPointsCollector.CanBeAdded(point))
            {
                _topoPointsCollector.Add(new List<ITopoPoint> { point });
                correctPoints.Add(point);
                continue;
            }

            incorrectPoints.Add(point);
        }

        return (correctPoints, incorrectPoints);
    }

    #endregion

    #region Topo Info

    public bool IsTopoExist()
    {
        return IsTopoValid();
    }

    public ElementId GetTopoId()
    {
        if (!IsTopoValid())
            return ElementId.InvalidElementId;

        return _topoElem.Id;
    }

    /// <summary>
    /// False whenever the element is not valid.
    /// </summary>
    public bool IsBoundaryPoint(XYZ point)
    {
        if (IsTopoValid())
            return _topoElem.IsBoundaryPoint(point);

        return false;
    }

    /// <summary>
    /// Reads _topoElem without a null check, so it needs Create or SetNewTopoElement to have run.
    /// </summary>
    public bool DoesTopoElementAllowCreases => _topoElem.AllowCreases;

    public IList<Curve> GetFlatCurves()
    {
        return _topoElem.GetFlatCurves();
    }

    public ITopoElement GetTopoElement()
    {
        return _topoElem;
    }

    /// <summary>
    /// Gets the sketch curves from the preview creator; if the element is not yet valid, their
    /// tessellation points are added so it can be created before being wrapped. The
    /// ReferenceGeometry then holds the current element, the initial id, the curves and the
    /// collector's initial points.
    /// </summary>
    public ReferenceGeometry GetReferenceGeometry(ElementId initialElemId)
    {
        var curves = IoCContainer.ResolveMain<ISketchPreviewCreator>()
            .GetCurves();
        GetFinalTopoElem(curves);
        return new ReferenceGeometry(_topoElem, initialElemId, curves, _topoPointsCollector.GetInitialPoints());
    }

    private void GetFinalTopoElem(IList<Curve> curves)
    {
        if (_topoElem.IsElemValid())
            return;

        AddSkecthTessellationPointsToReferenceSurface(curves);
    }

    private void AddSkecthTessellationPointsToReferenceSurface(IList<Curve> curves)
    {
        IList<ITopoPoint> points = GetAdditionalPointsFromSketch(curves);

        AddTopoPointsToTopo(points);
    }

    /// <summary>
    /// Tessellates every curve, merges points within 0.005 of each other and wraps each remaining
    /// position as a topo point for the document.
    /// </summary>
    private IList<ITopoPoint> GetAdditionalPointsFromSketch(IList<Curve> curves)
    {
        List<XYZ> allTessPoints = curves.SelectMany(s => s.Tessellate()).ToList();

        return _rTreeXyzComparer
            .InitialiseAndDistinct(allTessPoints, 0.005, false)
            .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, false)).ToList();
    }

    #endregion

    #region Set Up Element

    /// <summary>
    /// The element type comes from the main view model; Triangulation gets InvalidElementId as type
    /// id, any other type the current properties' type id.
    /// </summary>
    public void SetNewTopoElement(ITopoElement newTopoElement)
    {
        SetNewTopoElementAndUnLinkOld(newTopoElement);

        var newTopoElementTypeType =
            IoCContainer.ResolveMain<IMainViewModelManager>().GetCurrentTopoElementType();

        newTopoElement.Type = newTopoElementTypeType;

        var newTypeId = newTopoElementTypeType.Equals(TopoElemType.Triangulation)
            ? ElementId.InvalidElementId
            : IoCContainer.ResolveMain<IPropertiesManager>().GetCurrentProperties().TypeId;

        newTopoElement.SetTypeId(newTypeId);
    }

    /// <summary>
    /// Deletes only the topo element through DeleteTopo; no point elements are deleted here.
    /// </summary>
    public void DeleteTopoithAllTopoPoints()
    {
        DeleteTopo();
    }

    /// <summary>
    /// Rebuilds the wrapper for an existing document element from its saved integer id and makes it
    /// current.
    /// </summary>
    public void ChangeElement(int savedId, TopoElemType topoElemType)
    {
        var elemId = new ElementId(savedId);

        SetNewTopoElementAndUnLinkOld(ResetTopoElement(elemId, topoElemType));
    }

    #endregion

    #region Creases

    /// <summary>
    /// Returns false when the element is invalid, does not allow creases or no curves are given;
    /// otherwise inserts and returns true. Crease rebasing passes addPoints false.
    /// </summary>
    public bool InsertCurvesAsCreases(IList<Curve> curves, bool addPoints = true)
    {
        if (!IsTopoValid())
            return false;

        if (!IsTopoAllowCreases())
            return false;

        if (!curves.Any())
            return false;

        InsertCurvesAsCreasesToTopoElem(curves, addPoints);

        return true;
    }

    /// <summary>
    /// The extractor turns the curves into sets of points; with addPoints, positions the collector
    /// accepts become topo points first. Each set is then chained into lines and inserted as
    /// creases.
    /// </summary>
    private void InsertCurvesAsCreasesToTopoElem(IList<Curve> curves, bool addPoints)
    {
        if (!curves.Any())
            return;

        var setsOfPoints = GetPointsFromCurvesForCreases(curves);

        if (addPoints)
            GetPointsFromCurvesAndAddToTopo(curves, setsOfPoints);

        var lines = setsOfPoints.SelectMany(GetLinesFromPoints).ToList();

        _topoElem.InsertLinesAsCreases(lines);
    }

    /// <summary>
    /// Collects valid DirectShape elements in the document that are marked in the container's mark
    /// storage.
    /// </summary>
    private IList<Element> GetTopoPoints()
    {
        return new FilteredElementCollector(_doc).OfClass(typeof(DirectShape)).Where(x => x.IsValidObject)
            .Where(x => IoCContainer.MarkStorage.IsMarked(x)).ToList();
    }

    /// <summary>
    /// All sets are merged and deduplicated within 0.05, a coarser tolerance than the 0.005 used
    /// for crease lines; only positions the collector accepts become new topo points.
    /// </summary>
    private void GetPointsFromCurvesAndAddToTopo(IList<Curve> curves, IList<IList<XYZ>> setsOfPoints)
    {
        var points = _rTreeXyzComparer.InitialiseAndDistinct(setsOfPoints.SelectMany(s=>s).ToList(),
            0.05, true);

        var pointsToAdd = GetPointsToAdd(points);

        if (pointsToAdd.Any())
        {
            var tPoints = CreateTopoPointsFromPoints(pointsToAdd);

            AddTopoPointsToTopo(tPoints);
        }
    }

    /// <summary>
    /// A transaction is opened only when the document is not already modifiable, because Revit does
    /// not allow starting a Transaction while another one is open; this lets the method run both
    /// inside and outside an outer transaction.
    /// </summary>
    private IList<ITopoPoint> CreateTopoPointsFromPoints(IList<XYZ> pointsToAdd)
    {
        var docModifiable = _doc.IsModifiable;
        using (Transaction t = new Transaction(_doc))
        {
            if (!docModifiable)
                t.Start("create");
            var tPoints =
                pointsToAdd.Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();
            if (!docModifiable)
                t.Commit();
            return tPoints;
        }
    }

    /// <summary>
    /// Deduplicates within 0.005, then joins consecutive points in the order returned: four
    /// distinct points give three lines, one or zero give none.
    /// </summary>
    private IList<Line> GetLinesFromPoints(IList<XYZ> points)
    {
        List<Line> setsOfLines = new ();

            var pointss = _rTreeXyzComparer.InitialiseAndDistinct(points, 0.005, false);

            for (int i = 0; i < pointss.Count - 1; i++)
            {
                var line = Line.CreateBound(pointss[i], pointss[i + 1]);
                setsOfLines.Add(line);
            }

        return setsOfLines;
    }

    private IList<XYZ> GetPointsToAdd(IList<XYZ> points)
    {
        return points.Where(x => _topoPointsCollector.CanBeAdded(x)).ToList();
    }

    private IList<IList<XYZ>> GetPointsFromCurvesForCreases(IList<Curve> curves)
    {
       return IoCContainer.ResolveMain<IPointsFromCurveExtractor>()
            .Extract(_topoElem, curves);
    }

    /// <summary>
    /// False when the element is invalid or does not allow creases; otherwise tests the curve
    /// against the element's crease lines.
    /// </summary>
    public bool DoIntersectAnyExistingCreaseInPlane(Curve curve)
    {
        if (!IsTopoValid())
            return false;

        if (!IsTopoAllowCreases())
            return false;

        IList<Line> creases = _topoElem.GetCreasesAsLines();

        return _curveSelfIntersectorChecker.DoIntersectAnyCurveInPlane(curve, creases);
    }

    /// <summary>
    /// Returns an empty list when the element is invalid or does not allow creases.
    /// </summary>
    public IList<EnvCrease> GetEnvCreases()
    {
        if (!IsTopoValid())
            return new List<EnvCrease>();

        return !IsTopoAllowCreases() ? new List<EnvCrease>() : _topoElem.GetCreases();
    }

    /// <summary>
    /// Does nothing for an empty list, an invalid element or an element without creases.
    /// </summary>
    public void DeleteCreases(IList<Line> creases)
    {
        if (!creases.Any())
            return;

        if (!IsTopoValid())
            return;

        if (!IsTopoAllowCreases())
            return;

        _topoElem.DeleteCreases(creases);
    }

    #endregion

    #region Simplification

    /// <summary>
    /// Zero when no valid element exists.
    /// </summary>
    public int GetInteriorPointsCount()
    {
        if (!IsTopoExist())
            return 0;

        return _topoElem.GetInteriorPointsCount();
    }

    /// <summary>
    /// The percentage value is passed to the element unchanged; nothing happens without a valid
    /// element.
    /// </summary>
    public void Simplify(double percentageValue)
    {
        if (!IsTopoExist())
            return;

        _topoElem.Simplify(percentageValue);
    }

    #endregion

    #region Points From Topo

    public IList<XYZ> GetPointsFromTopoElement()
    {
        if (!IsTopoValid())
            return new List<XYZ>();

        return _topoElem.GetPoints();
    }

    /// <summary>
    /// Returns an empty list when no valid element exists.
    /// </summary>
    public IList<IList<Curve>> GetBorders()
    {
        if (!IsTopoExist())
            return new List<IList<Curve>>();

        return _topoElem.GetCurveBorders();
    }

    #endregion

    #region TopoElem Data Getter

    /// <summary>
    /// Null-safe: a missing element counts as not allowing creases.
    /// </summary>
    private bool IsTopoAllowCreases()
    {
        var creaseAllowed = _topoElem?.AllowCreases;
        return creaseAllowed ?? false;
    }

    #endregion

    #region Set Up Helpers

    /// <summary>
    /// Triangulation wraps the element as a TopographySurfaceElement; Toposolid and any other type
    /// go through the toposolid creator. The as-casts yield null when the element is of another
    /// class.
    /// </summary>
    private ITopoElement ResetTopoElement(ElementId elemId, TopoElemType topoElemType)
    {
        var elem = _doc.GetElement(elemId);

        switch (topoElemType)
        {
            case TopoElemType.Triangulation:
                return new TopographySurfaceElement(_doc, elem as TopographySurface);
            case TopoElemType.Toposolid:
                return _toposolidElementCreator.Create(_doc, elem as Toposolid, true);
        }

        return _toposolidElementCreator.Create(_doc, elem as Toposolid, true);
    }

    /// <summary>
    /// Dereferences _topoElem, so callers depend on an element having been set.
    /// </summary>
    private bool IsTopoValid() => _topoElem.IsElemValid();

    #endregion

    #region Elevation

    /// <summary>
    /// Returns true for an empty list or a successful deletion, after removing the points from the
    /// collector and deleting their elements; with no element, DeletePointsInTopo returns true, so
    /// only the point elements are deleted.
    /// </summary>
    private bool DeletePointsAndCheckForDeleting(IList<ITopoPoint> points)
    {
        if (!points.Any())
            return true;

        bool success = DeletePointsInTopo(points);

        if (!success)
            return false;

        RemovePointsFromRtree(points.ToList());
        DeleteTopoPoints(points.ToList());

        return true;
    }

    private bool DeletePointsInTopo(IList<ITopoPoint> points)
    {
        if (!IsTopoExist())
            return true;

        return _topoElem.DeleteTopoPointsMain(points);
    }

    /// <summary>
    /// Deletes the point elements, then refreshes the active view so the change shows.
    /// </summary>
    private void DeleteTopoPoints(IList<ITopoPoint> highlightedPoints)
    {
        _topoPointsDeleter.Delete(_doc, highlightedPoints);

        _uiDoc.RefreshActiveView();
    }

    /// <summary>
    /// The collector is the spatial index that the add, move and delete paths keep in step with the
    /// element.
    /// </summary>
    private void AddPointsToRtree(IList<ITopoPoint> points)
    {
        _topoPointsCollector.Add(points.ToList());
    }

    private void RemovePointsFromRtree(IList<ITopoPoint> points)
    {
        _topoPointsCollector.Remove(points);
    }

    /// <summary>
    /// The points tree from InitPointsTree is disposed when the loop ends. Each point is offset by
    /// the target minus its current Z, for example Z 10 with target 12 gives (0,0,2), all in one
    /// transaction.
    /// </summary>
    private void ResetPointsForPointsWithNewElevation(IList<ITopoPoint> topoPoints, IList<double> elevations)
    {
        using (_topoElem.InitPointsTree())
        {
            using (var t1 = new Transaction(_doc))
            {
                t1.Start("init intr");

                for (int i = 0; i < topoPoints.Count; i++)
                {
                    var point = topoPoints[i];
                    point.ResetPointInTopo(_topoElem, XYZ.BasisZ * (elevations[i] - point.XYZPoint.Z));
                }

                t1.Commit();
            }
        }
    }

    /// <summary>
    /// Same as the elevation reset, but every point gets the full move vector, all in one
    /// transaction.
    /// </summary>
    private void ResetPointsForPointsWithNewAddedElevation(IList<ITopoPoint> topoPoints, XYZ vector)
    {
        using (_topoElem.InitPointsTree())
        {
            using (Transaction t1 = new Transaction(_doc))
            {
                t1.Start("init intr");

                foreach (var topoPoint in topoPoints)
                {
                    topoPoint.ResetPointInTopo(_topoElem, vector);
                }

                t1.Commit();
            }
        }
    }
    #endregion

    #region Element Type

    /// <summary>
    /// Acts on _topoElem without a null check.
    /// </summary>
    public void SetTypeId(ElementId newTypeId)
    {
        _topoElem.SetTypeId(newTypeId);
    }

    /// <summary>
    /// Raised with the vertex list whenever the current element reports changed vertices.
    /// </summary>
    public event Action<IList<XYZ>> VerticesChanged;

    /// <summary>
    /// Refreshes the element's visualisation data, then the active view so it is redrawn.
    /// </summary>
    public void UpdateVisualisation()
    {
        _topoElem.UpdateVisualisationData();

        _uiDoc.RefreshActiveView();
    }

    /// <summary>
    /// Does nothing when no element is set.
    /// </summary>
    public void SetTopoElemType(TopoElemType mainTopoElementType)
    {
        if (_topoElem is null)
            return;

        _topoElem.Type = mainTopoElementType;
    }

    #endregion
}
