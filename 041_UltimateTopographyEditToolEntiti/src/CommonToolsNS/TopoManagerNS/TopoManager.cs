/*
 * Manages one topography element at a time for editing: it changes point elevations, moves, adds
 * and deletes points, edits creases, and answers queries about the element. Most geometry work
 * goes to the current ITopoElement, while the points collector is kept in step by removing points
 * before an edit and adding them back afterwards. Create must run first, because it sets the
 * document, UI document and element that nearly every other method reads. When adding or moving
 * points raises the failure preprocessor's message flag, the user is asked through the boundary
 * message. If the user accepts, the element is rebuilt by the split rebuilder, swapped in, and the
 * edit is repeated on the new element. VerticesChanged from whichever element is current is passed
 * on through this manager's own event.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS.TriangulationTopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveSelfIntersectorCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsFromCurveExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SplitTopoRebuilderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using Line = Autodesk.Revit.DB.Line;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using System.Data;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;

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
    /// Assigned only by Create from the active UI document; methods that touch the document or
    /// refresh the view need Create to have run.
    /// </summary>
    private Document _doc;
    private UIDocument _uiDoc;
    /// <summary>
    /// Assigned only in SetNewTopoElementAndUnLinkOld, so only the current element's
    /// VerticesChanged is forwarded.
    /// </summary>
    private ITopoElement _topoElem;
    private UIApplication _uiApp;

    /// <summary>
    /// Only stores the collaborators; no document or element state exists until Create runs.
    /// </summary>
    public TopoManager(
        IHighlightedTopoElementsManager highlightedTopoElementsManager,

        ITopoPointsCollector topoPointsCollector,

        ITopoFailurePreProccesors topoFailurePreProccesors,
        IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage,
        ISplitTopoRebuilder splitTopoRebuilder,
        IFinishTopoCreatorFactory finishTopoCreatorFactory,
        IToposolidElementCreator toposolidElementCreator,
        ICurveSelfIntersectorChecker curveSelfIntersectorChecker,
        IRTreeXYZComparer rTreeXyzComparer,
        ICreaseManager creaseManager,
        IRectangleCreator rectangleCreator,
        ITopoPointsFactory topoPointsFactory,
        ITopoPointsDeleter topoPointsDeleter)
    {
        _highlightedTopoElementsManager = highlightedTopoElementsManager;

        _topoPointsCollector = topoPointsCollector;

        _topoFailurePreProccesors = topoFailurePreProccesors;
        _pointsOutsideTheBoundaryMessage = pointsOutsideTheBoundaryMessage;

        _splitTopoRebuilder = splitTopoRebuilder;
        _toposolidElementCreator = toposolidElementCreator;

        _curveSelfIntersectorChecker = curveSelfIntersectorChecker;
        _rTreeXyzComparer = rTreeXyzComparer;
        _creaseManager = creaseManager;

        _rectangleCreator = rectangleCreator;
        _topoPointsFactory = topoPointsFactory;
        _topoPointsDeleter = topoPointsDeleter;
    }

    /// <summary>
    /// Order matters here: the highlight manager is initialised with the document and the collector
    /// is given the element before the element is linked. The type id then comes from the current
    /// properties, or InvalidElementId when GetCurrentProperties returns null.
    /// </summary>
    public void Create(UIApplication uiApp, ITopoElement topoElem)
    {
        _uiDoc = uiApp.ActiveUIDocument;
        _doc = uiApp.ActiveUIDocument.Document;

        _highlightedTopoElementsManager.Init(_doc);
        _topoPointsCollector.SetElement(topoElem, true);

        _uiApp = uiApp;

        SetNewTopoElementAndUnLinkOld(topoElem);

        var propertiesManager = IoCContainer.ResolveMain<IPropertiesManager>();

        _topoElem.SetTypeId(propertiesManager.GetCurrentProperties()?.TypeId ?? ElementId.InvalidElementId);
    }

    /// <summary>
    /// Unsubscribing the previous element before replacing it stops a discarded element from still
    /// raising VerticesChanged through this manager. On the first call _topoElem is null, so only
    /// the subscription happens. A null topoElem fails at the subscription.
    /// </summary>
    private void SetNewTopoElementAndUnLinkOld(ITopoElement topoElem)
    {
        if (_topoElem != null)
        {
            _topoElem.VerticesChanged -= OnVerticesChanged;
        }

        _topoElem = topoElem;
        _topoElem.VerticesChanged += OnVerticesChanged;
    }

    private void OnVerticesChanged(IList<XYZ> obj)
    {
        VerticesChanged?.Invoke(obj);
    }

    /// <summary>
    /// Points and elevations are matched by index. Points already at their target height are
    /// dropped first, and an empty result ends the call. The remaining points are edited in the
    /// element, taken out of the collector, and added back after SetElevationToWindow. Each point
    /// is then reset by its own vertical offset.
    /// </summary>
    public void ChangePointsElevationIndividually(IList<ITopoPoint> points, IList<double> elevations)
    {
        (IList<ITopoPoint> pointsOne, IList<double> elevationOne) = GetPointsWithChangedElevations(points, elevations);
        if (!pointsOne.Any())
        {
            return;
        }

        ChangePointsElevationInTopo(pointsOne, elevationOne);

        RemovePointsFromRtree(pointsOne.ToList());
        _highlightedTopoElementsManager.SetElevationToWindow();
        AddPointsToRtree(pointsOne);

        ResetPointsForPointsWithNewElevation(pointsOne, elevationOne);
    }

    /// <summary>
    /// A point is skipped when its Z is within PreTolerance of its target. For example, Z 10 with
    /// target 10 is dropped, and Z 10 with target 12 is kept. The two returned lists stay parallel
    /// by index.
    /// </summary>
    private (IList<ITopoPoint> points, IList<double> elevations) GetPointsWithChangedElevations(IList<ITopoPoint> points, IList<double> elevations)
    {
        double changeElevation;

        var updatedPoints = new List<ITopoPoint>();
        var updatedElevations = new List<double>();

        for (var i = 0; i < points.Count; i++)
        {
            var point = points[i];
            changeElevation = elevations[i];

            if (Math.Abs(point.XYZPoint.Z - changeElevation) < TopoConstants.PreTolerance)
            {
                continue;
            }

            updatedPoints.Add(point);
            updatedElevations.Add(changeElevation);
        }

        return (updatedPoints, updatedElevations);
    }


    /// <summary>
    /// Range(1, Count) only repeats the single elevation once per point; an empty point list yields
    /// an empty list, which the individual path then ignores.
    /// </summary>
    public void ChangePointsElevation(IList<ITopoPoint> points, double elevation)
    {
        var elevations = Enumerable.Range(1, points.Count).Select(_ => elevation).ToList();
        ChangePointsElevationIndividually(points, elevations);
    }

    /// <summary>
    /// Without a valid element the topo is left untouched; the caller's collector and reset steps
    /// still run.
    /// </summary>
    private void ChangePointsElevationInTopo(IList<ITopoPoint> points, IList<double> elevations)
    {
        if (!IsTopoValid())
        {
            return;
        }

        _topoElem.ChangePointsElevation(points, elevations);
    }

    /// <summary>
    /// Points shared by several highlighted elements are collapsed by Distinct, according to
    /// ITopoPoint equality, before the move.
    /// </summary>
    public bool MoveHighlightedTopoElements(XYZ vector)
    {
        var highlightedElements = _highlightedTopoElementsManager.GetHighlightedElements();

        var allPoints = highlightedElements
            .SelectMany(s => s.GetTopoPoints())
            .Distinct()
            .ToList();
      
        return MovePoints(allPoints, vector);
    }

    /// <summary>
    /// Returns false for a zero vector, no points, or a move the element did not complete. Creases
    /// are read before the move so their old endpoints can still be matched to the points' old
    /// positions. Triangulation elements reset each point by the vector. Other element types
    /// rebuild the creases that touch the moved points instead.
    /// </summary>
    public bool MovePoints(IList<ITopoPoint> points, XYZ vector)
    {
        if (vector.IsZeroLength() ||
            !points.Any())
        {
            return false;
        }

        var iniCreases = _creaseManager.GetCreasesAsLines();

        bool successfulMove = MovePointsInTopo(points, vector);
        if (!successfulMove)
        {
            return false;
        }

        RemovePointsFromRtree(points.ToList());
        _highlightedTopoElementsManager.SetElevationToWindow();
        AddPointsToRtree(points);

        if (_topoElem is TriangulationTopoElement)
        {
            ResetPointsForPointsWithNewAddedElevation(points, vector);
        }
        else
        {
            RebaseCreasesAfterMove(iniCreases, points, vector);
        }

        return true;
    }

    /// <summary>
    /// The dictionary maps each point's old position to its current one by translating back by the
    /// vector. For example, a point now at (5,0,3) moved by (0,0,1) gets key (5,0,2). Affected
    /// creases are redrawn to the new positions and inserted without adding points, because the
    /// points already exist.
    /// </summary>
    private void RebaseCreasesAfterMove(IList<Line> iniCreases, IList<ITopoPoint> points, XYZ vector)
    {
        var transform = Transform.CreateTranslation(vector.Negate());

        var dict = points.Select(s => s.XYZPoint).ToDictionary(s => transform.OfPoint(s), s => s);
        var iniPoints = dict.Select(s => s.Key).ToList();

        var creasesToCheck = GetCreasesToCheckAfterMove(iniCreases, iniPoints);
        var creasesRebased = RebaseLinesToNewPoints(creasesToCheck, dict);
        InsertCurvesAsCreases(creasesRebased.Cast<Curve>().ToList(), false);
    }

    /// <summary>
    /// An R-tree of crease bounding rectangles limits the search. For each old point position, only
    /// creases whose bounds meet the point's rectangle are checked, and a crease is kept when
    /// either endpoint lies within PreTolerance of that position. The HashSet keeps each crease
    /// once even when both its ends moved.
    /// </summary>
    private IList<Line> GetCreasesToCheckAfterMove(IList<Line> iniCreases, IList<XYZ> points)
    {
        var iniTree = _rectangleCreator.GetTree(iniCreases.Cast<Curve>().ToList(), TopoConstants.GetRectOffsetMove);
        var result = new HashSet<Curve>();

        foreach (var point in points)
        {
            var rectangle = _rectangleCreator.GetRectangle(point, TopoConstants.GetRectOffsetMove);

            var curves = iniTree.Intersects(rectangle);

            foreach (var curve in curves.Where(x => IsCurvesEndPoint(x, point)).ToList().Where(x => !result.Contains(x)))
            {
                if (!result.Contains(curve))
                {
                    result.Add(curve);
                }
            }
        }

        return result.OfType<Line>().ToList();
    }

    /// <summary>
    /// Checks end 0 and end 1 of the curve against the point.
    /// </summary>
    private bool IsCurvesEndPoint(Curve curve, XYZ point)
    {
        return Enumerable.Range(0, 2).Select(curve.GetEndPoint).Any(x => x.DistanceTo(point) < TopoConstants.PreTolerance);
    }

    /// <summary>
    /// Builds an R-tree over the old positions so each crease endpoint finds its moved counterpart
    /// quickly. Creases rejected by RebaseLineToNewPoints come back as null and are left out.
    /// </summary>
    private IList<Line> RebaseLinesToNewPoints(IList<Line> iniCreases, Dictionary<XYZ, XYZ> pointsDict)
    {
        var tree = _rectangleCreator.GetTree(pointsDict.Select(s => s.Key).ToList(), TopoConstants.GetRectOffsetMove);

        var list = iniCreases.Select(s => RebaseLineToNewPoints(s, tree, pointsDict));

        return list.Where(x => x != null).ToList();
    }
        
    /// <summary>
    /// Each endpoint that matches an old position within PreTolerance is swapped for that point's
    /// new position; other endpoints stay where they are. For example, a crease from (0,0,0) to
    /// (10,0,0) with the far point moved by (0,0,2) becomes (0,0,0)–(10,0,2). A result shorter than
    /// MinimumCreaseLength is dropped rather than passed to Line.CreateBound.
    /// </summary>
    private Line RebaseLineToNewPoints(Line line, RTree<XYZ> tree, Dictionary<XYZ, XYZ> pointsDict)
    {
        var pointsRaw = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();

        var points = new List<XYZ>();

        foreach (var iniPoint in pointsRaw)
        {
            var rect = _rectangleCreator.GetRectangle(iniPoint, TopoConstants.GetRectOffsetMove);
            var correspondingPoint = tree.Intersects(rect).FirstOrDefault(x => x.DistanceTo(iniPoint) < TopoConstants.PreTolerance);

            if (correspondingPoint == null)
            {
                points.Add(iniPoint);
            }
            else
            {
                points.Add(pointsDict[correspondingPoint]);
            }
        }

        if (points.Count != 2)
        {
            return null;
        }

        if (points[0].DistanceTo(points[1]) < TopoConstants.MinimumCreaseLength)
        {
            return null;
        }

        return Line.CreateBound(points[0], points[1]);
    }

    /// <summary>
    /// Returns false without a valid element. After the element applies the move, a raised message
    /// flag hands the outcome to the message path, and its result is returned.
    /// </summary>
    private bool MovePointsInTopo(IList<ITopoPoint> points, XYZ vector)
    {
        if (!IsTopoValid())
        {
            return false;
        }

        _topoElem.MovePoints(points, vector);

        if (_topoFailurePreProccesors.IsMessagePostingNeeded)
        {
            return PostMessageMovePoints(points, vector);
        }

        return true;
    }

    /// <summary>
    /// The points' current positions are pushed into the element before the message is shown. A
    /// false result from Post ends the move with false and no rebuild.
    /// </summary>
    private bool PostMessageMovePoints(IList<ITopoPoint> points, XYZ vector)
    {
        var pointsXYZ = points.Select(s => s.XYZPoint).ToList();
        AddXYZToTopo(pointsXYZ);

        var res = _pointsOutsideTheBoundaryMessage.Post(_doc, _topoFailurePreProccesors.FailingPoints);

        if (!res)
        {
            return false;
        }

        // After the rebuild, the rebuilt element is made current and the move is applied to it
        // again.
        var newTopo = RecreateTopoElem();

        SetNewTopoElementAndUnLinkOld(newTopo);
        MovePointsInTopo(points, vector);
        return true;            
    }

    /// <summary>
    /// After deletion, the highlights are cleared and the highlight manager is initialised again
    /// with the document.
    /// </summary>
    public void DeletePoints(IList<ITopoPoint> topoPoints)
    {
        DeleteNotCornerPoints(topoPoints);

        UnhighlightPoints();
        _highlightedTopoElementsManager.Init(_doc);
    }

    /// <summary>
    /// The empty highlight list is set inside its own transaction and then set again after the
    /// commit, outside any transaction.
    /// </summary>
    private void UnhighlightPoints()
    {
        using (var ts = new Transaction(_doc))
        {
            ts.Start("Unhighlight");

            _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());

            ts.Commit();
        }

        _highlightedTopoElementsManager.SetHighlightedTopoElements(new List<IHighlightElement>());
    }

    /// <summary>
    /// Deletion normally goes through the element. Only when the element refuses it is the whole
    /// element deleted, together with the point elements and their collector entries.
    /// </summary>
    private void DeleteNotCornerPoints(IList<ITopoPoint> topoPoints)
    {
        if (DeletePointsAndCheckForDeleting(topoPoints))
        {
            return;
        }

        DeleteTopoAndPoints(topoPoints);
    }

    private void DeleteTopoAndPoints(IList<ITopoPoint> topoPoints)
    {
        DeleteTopo();

        DeleteTopoPoints(topoPoints);
        RemovePointsFromRtree(topoPoints);
    }

    /// <summary>
    /// A no-op when the element is not valid.
    /// </summary>
    private void DeleteTopo()
    {
        if (!IsTopoExist())
        {
            return;
        }

        _topoElem.DeleteElem(_doc);
    }

    private bool IsIdValid(ElementId id)
    {
        if (id != null && !id.Equals(ElementId.InvalidElementId))
        {
            var elem = _doc.GetElement(id);
            if (elem == null)
            {
                return false;
            }

            return elem.IsValidObject;
        }

        return false;
    }
 
    /// <summary>
    /// Public form of IsTopoValid.
    /// </summary>
    public bool IsTopoExist()
    {
        return IsTopoValid();
    }

    /// <summary>
    /// An empty list does nothing. Without a valid element, a new one is attempted from the
    /// collector's points; otherwise the points go into the existing element.
    /// </summary>
    public void AddTopoPointsToTopo(IList<ITopoPoint> points)
    {
        if (!points.Any())
        {
            return;
        }

        if (!IsTopoValid())
        {
            TryToCreateNewTopo(points);
            return;
        }

        AddPointsToExistTopo(points);
    }

    /// <summary>
    /// SortPoints already puts the accepted points into the collector, and the rejected ones are
    /// deleted as elements. The new element is built from everything the collector holds, not only
    /// this batch.
    /// </summary>
    private void TryToCreateNewTopo(IList<ITopoPoint> points)
    {
        var (pointsToRecreateNewTopo, allNewPointsToAdd) = SortPoints(points);

        DeleteTopoPoints(allNewPointsToAdd);

        var pointsForNewTopo = _topoPointsCollector.GetAllPoints();
        _topoElem.TryToCreateNewElem(pointsForNewTopo);
    }

    /// <summary>
    /// Only accepted points reach the element, and the point elements the collector rejected are
    /// deleted. If the element raised the message flag, the user is asked before anything else
    /// happens.
    /// </summary>
    private void AddPointsToExistTopo(IList<ITopoPoint> points)
    {
        var (pointsToAdd, allPointsToAdd) = SortPoints(points);

        var pointsToAddXYZ = pointsToAdd.Select(s => s.XYZPoint).ToList();
        AddXYZToTopo(pointsToAddXYZ);

        DeleteTopoPoints(allPointsToAdd);

        if (_topoFailurePreProccesors.IsMessagePostingNeeded)
        {
            PostMessageAddPoints(pointsToAdd);
        }
    }

    /// <summary>
    /// An empty list is not passed to the element.
    /// </summary>
    private void AddXYZToTopo(List<XYZ> xyzes)
    {
        if (!xyzes.Any())
        {
            return;
        }

        _topoElem.AddPointsMain(xyzes);
    }

    /// <summary>
    /// The points are first taken back out of the collector. If the user declines, their point
    /// elements are deleted. If the user accepts, the rebuilt element is swapped in and the public
    /// add path runs again, which re-sorts the points and can post the message again if the rebuilt
    /// element also fails.
    /// </summary>
    private void PostMessageAddPoints(IList<ITopoPoint> pointsToAdd)
    {
        _topoPointsCollector.Remove(pointsToAdd);

        var res = _pointsOutsideTheBoundaryMessage.Post(_doc, _topoFailurePreProccesors.FailingPoints);
        if (!res)
        { 
            DeleteTopoPoints(pointsToAdd);
            return;
        }

        var newTopo = RecreateTopoElem();

        SetNewTopoElementAndUnLinkOld(newTopo);
        AddTopoPointsToTopo(pointsToAdd);
    }

    private ITopoElement RecreateTopoElem()
    {
        return _splitTopoRebuilder.Rebuild(_topoElem);
    }

    /// <summary>
    /// Points are checked from lowest Z upward. Each accepted point goes into the collector at
    /// once, so later points in the same batch are tested against the ones already accepted, and
    /// the lower of two conflicting points is tested first. The second list holds the rejected
    /// points.
    /// </summary>
    private (List <ITopoPoint> pointsToAdd, List<ITopoPoint> allPointsToAdd) SortPoints(IList<ITopoPoint> points)
    {
        var pointsToAdd = new List<ITopoPoint>();
        var allPointsToAdd = new List<ITopoPoint>();

        foreach (var x in points.OrderBy(x => x.XYZPoint.Z).ToList())
        {
            if (_topoPointsCollector.CanBeAdded(x))
            {
                pointsToAdd.Add(x);
                _topoPointsCollector.Add([x]);
                continue;
            }

            allPointsToAdd.Add(x);
        }

        return (pointsToAdd, allPointsToAdd);
    }

    /// <summary>
    /// InvalidElementId stands for no valid element.
    /// </summary>
    public ElementId GetTopoId()
    {
        if (!IsTopoValid())
        {
            return ElementId.InvalidElementId;
        }
        
        return _topoElem.Id;
    }

    /// <summary>
    /// False when there is no valid element.
    /// </summary>
    public bool IsBoundaryPoint(XYZ point)
    {
        if (!IsTopoValid())
        {
            return false;
        }

        return _topoElem.IsBoundaryPoint(point);
    }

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
    /// Reads the sketch curves. If there is no valid element yet, points from the sketch outline
    /// are added first, which can create one. The reference geometry then takes the current element
    /// and the collector's initial points.
    /// </summary>
    public ReferenceGeometry GetReferenceGeometry(ElementId initialElemId)
    {
        var skecthPreviewCreator = IoCContainer.ResolveMain<ISketchPreviewCreator>();
        var curves = skecthPreviewCreator.GetCurves();

        GetFinalTopoElem(curves);

        var iniPoints = _topoPointsCollector.GetInitialPoints();
        return new ReferenceGeometry(_topoElem, initialElemId, curves, iniPoints);
    }

    /// <summary>
    /// Returns at once when the element is valid; the sketch points are only used to build a
    /// missing element.
    /// </summary>
    private void GetFinalTopoElem(IList<Curve> curves)
    {
        if (_topoElem.IsElemValid())
        {
            return;
        }

        AddSkecthTessellationPointsToReferenceSurface(curves);
    }

    private void AddSkecthTessellationPointsToReferenceSurface(IList<Curve> curves)
    {
        var pointsFromSketch = GetAdditionalPointsFromSketch(curves);

        AddTopoPointsToTopo(pointsFromSketch);
    }

    /// <summary>
    /// Every curve is tessellated, and points within PreTolerance are merged so shared curve ends
    /// give one location. Each remaining location gets a point from the factory.
    /// </summary>
    private IList<ITopoPoint> GetAdditionalPointsFromSketch(IList<Curve> curves)
    {
        var pointsFromSketch = curves.SelectMany(s => s.Tessellate()).ToList();

        var pointsComparer = _rTreeXyzComparer.InitialiseAndDistinct(pointsFromSketch, TopoConstants.PreTolerance);

        return pointsComparer.Select(s => _topoPointsFactory.GetTopoPoint(_doc, s)).ToList();
    }

    /// <summary>
    /// Only the Final type is copied onto the new element. A Final element gets InvalidElementId as
    /// its type id; any other type takes the TypeId from the current properties.
    /// </summary>
    public void SetNewTopoElement(ITopoElement newTopoElement)
    {
        SetNewTopoElementAndUnLinkOld(newTopoElement);

        var type = IoCContainer.ResolveMain<IMainViewModelManager>().GetCurrentTopoElementType();
        if (type.Equals(TopoElemType.Final))
        {
            newTopoElement.Type = type;
        }

        var propertiesManager = IoCContainer.ResolveMain<IPropertiesManager>();

        var typeId = type.Equals(TopoElemType.Final) ? ElementId.InvalidElementId : propertiesManager.GetCurrentProperties().TypeId;
        newTopoElement.SetTypeId(typeId);
    }

    /// <summary>
    /// Deletes only the element through DeleteTopo; point elements and the collector are not
    /// touched here.
    /// </summary>
    public void DeleteTopoithAllTopoPoints()
    {
        DeleteTopo();
    }

    /// <summary>
    /// Wraps the element already in the document under the saved id as the new current element.
    /// </summary>
    public void ChangeElement(int savedId, TopoElemType topoElemType)
    {
        var id = new ElementId(savedId);
        SetNewTopoElementAndUnLinkOld(ResetTopoElement(id, topoElemType));
    }

    /// <summary>
    /// Returns false with no valid element, when creases are not allowed, or when there are no
    /// curves; otherwise inserts them and returns true.
    /// </summary>
    public bool InsertCurvesAsCreases(IList<Curve> curves, bool addPoints)
    {
        if (!IsTopoValid())
        {
            return false;
        }

        if (!IsTopoAllowCreases())
        {
            return false;
        }

        if (!curves.Any())
        {
            return false;
        }

        InsertCurvesAsCreasesToTopoElem(curves, addPoints);

        return true;
    }

    /// <summary>
    /// The element turns the curves into ordered point sets. When addPoints is set, new locations
    /// are first added as points. Each set then becomes a chain of lines between neighbouring
    /// points, so [A,B,C] gives A–B and B–C.
    /// </summary>
    private void InsertCurvesAsCreasesToTopoElem(IList<Curve> curves, bool addPoints)
    {
        if (!curves.Any())
        {
            return;
        }

        var setsOfPoints = GetPointsFromCurvesForCreases(curves);

        if (addPoints)
        {
            GetPointsFromCurvesAndAddToTopo(curves, setsOfPoints);
        }

        var lines = setsOfPoints.SelectMany(GetLinesFromPoints).ToList();

        _topoElem.InsertLinesAsCreases(lines);
    }

    private IList<Element> GetTopoPoints()
    {
        return new FilteredElementCollector(_doc)
               .OfClass(typeof(DirectShape)).Where(x => x.IsValidObject)
               .Where(x => IoCContainer.MarkStorage.IsMarked(x)).ToList();
    }

    /// <summary>
    /// All sets are merged and deduplicated in sketch mode. Only locations the collector accepts
    /// become new points, and nothing is created when none qualify.
    /// </summary>
    private void GetPointsFromCurvesAndAddToTopo(IList<Curve> curves, IList<IList<XYZ>> setsOfPoints)
    {
        var pointsComparer = _rTreeXyzComparer.InitialiseAndDistinct(setsOfPoints.SelectMany(s => s).ToList(), TopoConstants.PreTolerance, sketch: true);

        var pointsToAdd = GetPointsToAdd(pointsComparer);
        if (pointsToAdd.Any())
        {
            var points = CreateTopoPointsFromPoints(pointsToAdd);
            AddTopoPointsToTopo(points);
        }
    }

    /// <summary>
    /// A transaction is started only when the document is not already modifiable; inside a caller's
    /// transaction the points are created in that one.
    /// </summary>
    private IList<ITopoPoint> CreateTopoPointsFromPoints(IList<XYZ> pointsToAdd)
    {
        bool transactionNeeded = _doc.IsModifiable == false;

        using var ts = new Transaction(_doc);

        if (transactionNeeded)
        {
            ts.Start("InsertCurve");
        }

        var points = pointsToAdd.Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();

        if (transactionNeeded)
        {
            ts.Commit();
        }

        return points;
    }

    /// <summary>
    /// Points are deduplicated before chaining, and lines join neighbours in the returned order.
    /// Fewer than two distinct points yield no lines.
    /// </summary>
    private IList<Line> GetLinesFromPoints(IList<XYZ> points)
    {
        var list = new List<Line>();
        var pointsComparer = _rTreeXyzComparer.InitialiseAndDistinct(points, TopoConstants.PreTolerance);

        for (int i = 0; i < pointsComparer.Count - 1; i += 1)
        {
            list.Add(Line.CreateBound(pointsComparer[i], pointsComparer[i + 1]));
        }

        return list;
    }

    /// <summary>
    /// Keeps the locations the collector would accept.
    /// </summary>
    private IList<XYZ> GetPointsToAdd(IList<XYZ> points)
    {
        return points.Where(x => _topoPointsCollector.CanBeAdded(x)).ToList();
    }

    /// <summary>
    /// The extractor is resolved from the container on each call.
    /// </summary>
    private IList<IList<XYZ>> GetPointsFromCurvesForCreases(IList<Curve> curves)
    {
        return IoCContainer.ResolveMain<IPointsFromCurveExtractor>().Extract(_topoElem, curves);
    }

    /// <summary>
    /// False when there is no valid element or the element does not allow creases. Otherwise the
    /// curve is checked against the element's current creases.
    /// </summary>
    public bool DoIntersectAnyExistingCreaseInPlane(Curve curve)
    {
        if (!IsTopoValid())
        {
            return false;
        }

        if (!IsTopoAllowCreases())
        {
            return false;
        }
        
        var lines = _topoElem.GetCreasesAsLines();
        return _curveSelfIntersectorChecker.DoIntersectAnyCurveInPlane(curve, lines);
    }

    /// <summary>
    /// An empty list covers both a missing element and one without creases.
    /// </summary>
    public IList<EnvCrease> GetEnvCreases()
    {
        if (!IsTopoValid())
        {
            return new List<EnvCrease>();
        }

        if (!IsTopoAllowCreases())
        {
            return new List<EnvCrease>();
        }

        return _topoElem.GetCreases();
    }

    /// <summary>
    /// No creases, no valid element, or creases not allowed each make this a no-op.
    /// </summary>
    public void DeleteCreases(IList<Line> creases)
    {
        if (!creases.Any())
        {
            return;
        }

        if (!IsTopoValid())
        {
            return;
        }

        if (!IsTopoAllowCreases())
        {
            return; 
        }

        _topoElem.DeleteCreases(creases);
    }

    /// <summary>
    /// Zero when there is no element.
    /// </summary>
    public int GetInteriorPointsCount()
    {
        if (!IsTopoExist())
        {
            return 0;
        }

        return _topoElem.GetInteriorPointsCount();
    }

    /// <summary>
    /// The percentage is passed to the element unchanged; no element means no-op.
    /// </summary>
    public void Simplify(double percentageValue)
    {
        if (!IsTopoExist())
        {
            return;
        }

        _topoElem.Simplify(percentageValue);
    }

    /// <summary>
    /// An empty list when there is no valid element.
    /// </summary>
    public IList<XYZ> GetPointsFromTopoElement()
    {
        if (!IsTopoValid())
        {
            return new List<XYZ>();
        }

        return _topoElem.GetPoints();
    }

    /// <summary>
    /// An empty list when there is no element.
    /// </summary>
    public IList<IList<Curve>> GetBorders()
    {
        if (!IsTopoExist())
        {
            return new List<IList<Curve>>();
        }

        return _topoElem.GetCurveBorders();
    }

    /// <summary>
    /// Unlike IsTopoValid, a null element gives false instead of a call on null.
    /// </summary>
    private bool IsTopoAllowCreases()
    {
        var topo = _topoElem;
        if (topo == null)
        {
            return false;
        }

        return topo.AllowCreases;
    }

    /// <summary>
    /// A Final type wraps the document element as a TopographySurface. Every other type, Toposolid
    /// and Triangulation included, goes to the toposolid creator. The as-casts give null when the
    /// element is of another class.
    /// </summary>
    private ITopoElement ResetTopoElement(ElementId elemId, TopoElemType topoElemType)
    {
        var element = _doc.GetElement(elemId);

        if (topoElemType == TopoElemType.Final)
        {
            return new TopographySurfaceElement(_doc, element as TopographySurface);
        }

        return topoElemType switch
        {
            TopoElemType.Toposolid or TopoElemType.Triangulation => _toposolidElementCreator.Create(_doc, element as Toposolid, true),
            _ => _toposolidElementCreator.Create(_doc, element as Toposolid, true)
        };
    }

    /// <summary>
    /// Calls the element directly, so an element must have been set by Create or one of the
    /// swapping methods.
    /// </summary>
    private bool IsTopoValid()
    {
        return _topoElem.IsElemValid();
    }

    /// <summary>
    /// True when there is nothing to delete, no element, or the element accepted the deletion; only
    /// then are the points removed from the collector and deleted as elements. False means the
    /// element refused.
    /// </summary>
    private bool DeletePointsAndCheckForDeleting(IList<ITopoPoint> points)
    {
        if (!points.Any())
        {
            return true;
        }

        if (!DeletePointsInTopo(points))
        {
            return false;
        }

        RemovePointsFromRtree(points.ToList());

        DeleteTopoPoints(points.ToList());
        return true;
    }

    /// <summary>
    /// Without an element, there is nothing to remove from the topo, so deletion counts as done.
    /// </summary>
    private bool DeletePointsInTopo(IList<ITopoPoint> points)
    {
        if (!IsTopoExist())
        {
            return true;
        }

        return _topoElem.DeleteTopoPointsMain(points.ToList());
    }

    /// <summary>
    /// The view is refreshed so the deleted point elements disappear at once.
    /// </summary>
    private void DeleteTopoPoints(IList<ITopoPoint> highlightedPoints)
    {
        _topoPointsDeleter.Delete(_doc, highlightedPoints);

        _uiDoc.RefreshActiveView();
    }

    private void AddPointsToRtree(IList<ITopoPoint> points)
    {
        _topoPointsCollector.Add(points.ToList());
    }

    private void RemovePointsFromRtree(IList<ITopoPoint> points)
    {
        _topoPointsCollector.Remove(points);
    }

    /// <summary>
    /// The element's points tree stays open through the using until every point is reset inside one
    /// transaction. Each offset comes from the point's stored Z at this moment, so a point at Z 10
    /// with target 12 is reset by (0,0,2).
    /// </summary>
    private void ResetPointsForPointsWithNewElevation(IList<ITopoPoint> topoPoints, IList<double> elevations)
    {
        using var blockTree = _topoElem.InitPointsTree(); 
        using var transaction = new Transaction(_doc);
            
        transaction.Start("New transaction");

        for (var i = 0; i < topoPoints.Count; i++)
        {
            var point = topoPoints[i];
            point.ResetPointInTopo(_topoElem, XYZ.BasisZ * (elevations[i] - point.XYZPoint.Z));
        }

        transaction.Commit();
    }

    /// <summary>
    /// Same as the elevation reset, but every point is shifted by the one move vector.
    /// </summary>
    private void ResetPointsForPointsWithNewAddedElevation(IList<ITopoPoint> topoPoints, XYZ vector)
    {
        using var blockTree = _topoElem.InitPointsTree();
        using var transaction = new Transaction(_doc);

        transaction.Start("New transaction");

        foreach (var point in topoPoints)
        {
            point.ResetPointInTopo(_topoElem, vector);
        }

        transaction.Commit();
    }

    public void SetTypeId(ElementId newTypeId)
    {
        _topoElem.SetTypeId(newTypeId);
    }

    public event Action<IList<XYZ>> VerticesChanged;

    /// <summary>
    /// Visualisation data is rebuilt before the active view is refreshed.
    /// </summary>
    public void UpdateVisualisation()
    {
        _topoElem.UpdateVisualisationData();
        _uiDoc.RefreshActiveView();
    }

    /// <summary>
    /// A no-op when no element has been set.
    /// </summary>
    public void SetTopoElemType(TopoElemType mainTopoElementType)
    {
        if (_topoElem == null)
        {
            return;
        }

        _topoElem.Type = mainTopoElementType;
    }
}
