/*
 * Holds the geometry of a topography element under edit: its points, top faces, edges, meshes and
 * creases, plus the sketch curves that bound the edit. The public constructor reads these from an
 * ITopoElement. For TopographySurface it uses the element's own edges and meshes; otherwise it
 * derives them from the top faces. Callers then change this state. ReCalculateSketchCurves can add
 * openings from cuts, CheckDoReferencePointsCoverSketch applies the chosen fix when the points do
 * not cover the sketch, and CalculateData derives the points inside the sketch and the reference
 * points outside it. When points are added, a temporary element is built inside a rolled-back
 * transaction to refresh faces, edges and meshes, and
 * CalculateWereReferenceSurfacePointsWereChanged compares the final state with the initial
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveLoopsUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.LinesFromPointsGetterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.RebuildSketchMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtrapolatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchManagerWithOpeningsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchTessellationPointElevatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.CurrentPropertiesNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

internal class ReferenceGeometry
{
    private readonly IPointsExtrapolator _pointsExtrapolator;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    /// <summary>
    /// Set by CalculateData; stays empty until then.
    /// </summary>
    private IList<XYZ> _allPointsInsideSketch;
    private Document _doc;
    private readonly IIsPointInsideDefiner _isPointInsideDefiner;
    private readonly IToposolidSketchIntersector _toposolidSketchIntersector;

    private readonly SketchTessellationPointElevator _sketchTessellationPointElevator;

    private IReferenceToposolidCreator _referenceToposolidCreator;

    private readonly ISketchPreviewCreator _sketchPreviewCreator;
    private readonly IFailureProcessorFactory _failureProcessorFactory;
    /// <summary>
    /// Reference surface points that fall outside the sketch, set by CalculateData.
    /// </summary>
    private IList<XYZ> _externalReferenceSurfacePoints;
    private readonly IPropertiesManager _propertiesManager;
    private readonly IPointsComparer _pointsComparer;

    private readonly IExternalPointsStorage _externalPointsStorage;

    private readonly ICutManager _cutManager;
    private readonly IRebuildSketchMessage _rebuildSketchMessage;

    private readonly ISketchManagerWithOpenings _sketchManagerWithOpenings;
    private readonly ICanNotRebuildOpeningsMessage _canNotRebuildOpeningsMessage;
    private readonly IToposolidElementCreator _toposolidElementCreator;
    /// <summary>
    /// Compared with ReferenceSurfacePoints in DidPointsChange and passed to the temporary geometry
    /// in RecalculateFormFromNew. It stays unassigned when the constructor gets a null element.
    /// </summary>
    private readonly IList<XYZ> _initialPoints;
    private readonly ICurveLoopsUniter _curveLoopsUniter;
    private readonly IConvexHullCreator _convexHullCreator;
    private readonly IMainViewModelManager _mainViewModelManager;

    public IList<XYZ> AllPoints { get; private set; }
    public IList<XYZ> ReferenceSurfacePoints { get; private set; }
    public IList<Curve> CurveEdges { get; private set; }
    public IList<Face> TopFaces { get; private set; }

    /// <summary>
    /// MakeNotValid and the Cancel fix empty both AllPoints and SketchCurves, after which this
    /// returns false.
    /// </summary>
    public bool IsValid()
    {
        return AllPoints.Any() || SketchCurves.Any();
    }

    /// <summary>
    /// Starts as true, is copied from the sketch preview creator in the public constructor, and is
    /// set to true again by ChangeBoundary.
    /// </summary>
    public bool WasSketchPossiblyChanged { get; private set; }
    public IList<Curve> SketchCurves { get; private set; }
    public IList<Curve> BorderEdges { get; private set; }
    public IList<Mesh> Meshes { get; private set; }
    public ElementId InitialElementId { get; private set; }
    public IList<CurveLoop> SketchLoops { get; private set; }
    public TopoElemType TopoElemType { get; }



    public IList<XYZ> AllPointsInsideSketch => _allPointsInsideSketch;

    public IList<XYZ> ExternalReferenceSurfacePoints => _externalReferenceSurfacePoints;

    public bool WereReferencePointsChanged { get; private set; }
    public IList<Line> Creases { get; private set; }
    public IList<Line> CreasesInsideSketch { get; private set; }

    /// <summary>
    /// Resolves every service from the container and puts every list in its empty state.
    /// InitialElementId starts invalid and TopoElemType starts as Invalid, which is the state
    /// GetInvalid returns.
    /// </summary>
    private ReferenceGeometry()
    {
        AllPoints = new List<XYZ>();
        Meshes = new List<Mesh>();
        InitialElementId = ElementId.InvalidElementId;
        ReferenceSurfacePoints = new List<XYZ>();
        CurveEdges = new List<Curve>();
        TopFaces = new List<Face>();
        WasSketchPossiblyChanged = true;
        SketchCurves = new List<Curve>();
        BorderEdges = new List<Curve>();
        WereReferencePointsChanged = false;
        _rTreeXyzComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
        _isPointInsideDefiner= IoCContainer.ResolveMain<IIsPointInsideDefiner>();
        _referenceToposolidCreator = IoCContainer.ResolveMain<IReferenceToposolidCreator>();
        _sketchPreviewCreator = IoCContainer.ResolveMain<ISketchPreviewCreator>();
        _failureProcessorFactory = IoCContainer.ResolveMain<IFailureProcessorFactory>();
        _propertiesManager = IoCContainer.ResolveMain<IPropertiesManager>();
        _toposolidSketchIntersector = IoCContainer.ResolveMain<IToposolidSketchIntersector>();
        _sketchTessellationPointElevator = IoCContainer.ResolveMain<SketchTessellationPointElevator>();
        _allPointsInsideSketch = new List<XYZ>();
        _externalReferenceSurfacePoints = new List<XYZ>();
        _pointsExtrapolator = IoCContainer.ResolveMain<IPointsExtrapolator>();
        _pointsComparer = IoCContainer.ResolveMain<IPointsComparer>();
        _externalPointsStorage= IoCContainer.ResolveMain<IExternalPointsStorage>();
        _cutManager= IoCContainer.ResolveMain<ICutManager>();
        _rebuildSketchMessage= IoCContainer.ResolveMain<IRebuildSketchMessage>();
        _sketchManagerWithOpenings = IoCContainer.ResolveMain<ISketchManagerWithOpenings>();
        _canNotRebuildOpeningsMessage= IoCContainer.ResolveMain<ICanNotRebuildOpeningsMessage>();
        _toposolidElementCreator= IoCContainer.ResolveMain<IToposolidElementCreator>();
        SketchLoops = new List<CurveLoop>();
        TopoElemType = TopoElemType.Invalid;
        _curveLoopsUniter= IoCContainer.ResolveMain<ICurveLoopsUniter>();
        _convexHullCreator= IoCContainer.ResolveMain<IConvexHullCreator>();
        _mainViewModelManager = IoCContainer.ResolveMain<IMainViewModelManager>();
        CreasesInsideSketch = new List<Line>();
    }

    /// <summary>
    /// With a null element the constructor returns right after the defaults, leaving _doc and
    /// _initialPoints unset. Initialise must run first because the later steps use _doc. TopFaces
    /// must be set before the edge and mesh getters, because their non-TopographySurface paths read
    /// TopFaces.
    /// </summary>
    public ReferenceGeometry(ITopoElement topElement, ElementId initialElementId,
        IList<Curve> sketchCurves, IList<XYZ> initialPoints) : this()
    {
        if (topElement == null)
        {
            return;
        }
        Initialise(topElement);
        _initialPoints = initialPoints;
        InitialElementId = initialElementId;
        AllPoints = topElement.GetPoints().ToList();
        // A separate copy, so later additions to AllPoints do not change the reference surface
        // list.
        ReferenceSurfacePoints = AllPoints.ToList();
        TopFaces = topElement.GetCopyOfTopFaces();
        CurveEdges = GetCurveEdges(topElement);
        WasSketchPossiblyChanged = _sketchPreviewCreator.WasPossiblyEverChanged;
        SketchCurves = sketchCurves;
        BorderEdges = GetBorderEdges(topElement);
        Meshes = GetMeshes(topElement);
        // The type comes from the view model's current selection, not from topElement.Type.
        // CheckDidTypeChange compares it with the class of the initial element.
        TopoElemType = _mainViewModelManager.GetCurrentTopoElementType();
        Creases = topElement.GetCreasesAsLines();
    }

    private IList<Mesh> GetMeshes(ITopoElement topElement)
    {
        // For types other than TopographySurface, meshes come from triangulating each top face.
        if (!topElement.Type.Equals(TopoElemType.TopographySurface))
        {
            return GetMeshesFromTopFaces();
        }
        return topElement.GetTopMeshes();
    }

    private IList<Mesh> GetMeshesFromTopFaces()
    {
        return TopFaces.Select(s => s.Triangulate()).ToList();
    }

    private IList<Curve> GetBorderEdges(ITopoElement topElement)
    {
        if (!topElement.Type.Equals(TopoElemType.TopographySurface))
        {
            return GetBorderEdgesFromTopFaces();
        }
        var edges = topElement.GetCurveBorders().SelectMany(s=>s).ToList();
        return edges;
    }

    private IList<Curve> GetBorderEdgesFromTopFaces()
    {
        // Both sets remove repeated objects, so an edge shared by two top faces is visited once.
        var faces = TopFaces.ToHashSet();
        var allEdges = TopFaces.Select(s => s.EdgeLoops).SelectMany(s=>s.Cast<EdgeArray>()).
            SelectMany(s=>s.Cast<Edge>()).ToHashSet().ToList();
        var allBorders = new List<Curve>();
        foreach (var edge in allEdges)
        {
            // An edge is skipped when both of its faces (index 0 and 1) are top faces. For
            // example, an edge between two top faces is skipped, while an edge between a top face
            // and a side face is kept as a border.
            var areNotBorderEdge = Enumerable.Range(0, 2).Select(edge.GetFace).All(faces.Contains);
            if (areNotBorderEdge)
            {
                continue;
            }
            allBorders.Add(edge.AsCurve());
        }
        return allBorders;
    }

    private IList<Curve> GetCurveEdges(ITopoElement topElement)
    {
        if (!topElement.Type.Equals(TopoElemType.TopographySurface))
        {
            return GetCurveEdgesFromTopFaces();
        }
        return topElement.GetCurveEdges();
    }

    private IList<Curve> GetCurveEdgesFromTopFaces()
    {
        var edges = TopFaces.SelectMany(s =>
            s.EdgeLoops.Cast<EdgeArray>().SelectMany(x => x.Cast<Edge>())).ToHashSet();
        // Each edge curve is cloned so the returned curves do not depend on the edge objects.
        return edges.Select(s => s.AsCurve()).Select(s => s.Clone()).ToList();
    }

    /// <summary>
    /// Acts only when the element is valid, has cuts to repeat, and the user chooses Rebuilding. If
    /// any opening fails the check, the geometry is emptied. Otherwise the sketch curves are
    /// replaced with curves that include the openings, and the data is recalculated.
    /// </summary>
    public void ReCalculateSketchCurves()
    {
        if (!ConsiderCuts(TopoElemType)) return;
        if (!CheckForNotVerticalOpenings(TopoElemType))
        {
            MakeNotValid();
            return;
        }
        SketchCurves = GetCurvesWithOpenings(TopoElemType);
        CalculateData();
    }

    private void MakeNotValid()
    {
        SketchCurves = new List<Curve>();
        AllPoints = new List<XYZ>();
    }

    /// <summary>
    /// Returns true when the cut manager reports no failing ids for the initial element.
    /// </summary>
    private bool CheckForNotVerticalOpenings(TopoElemType topoElementType)
    {
        var elem = _doc.GetElement(InitialElementId);
        var notVerticalIds = _cutManager.GetFailingIds(elem, topoElementType);
        if (!notVerticalIds.Any())
        {
            return true;
        }
        // A message listing the failing ids is posted inside a transaction, and the openings are
        // then reported as not rebuildable.
        using var transaction = new Transaction(_doc);
        transaction.Start("Not vertical Planar Paths");
        _canNotRebuildOpeningsMessage.Post(_doc, notVerticalIds);
        transaction.Commit();
        return false;
    }

    private IList<Curve> GetCurvesWithOpenings(TopoElemType topoElementType)
    {
        var element = _doc.GetElement(InitialElementId);
        // Only a TopographySurface asks for a closed sketch when the openings are added.
        var sketchShouldBeClosed=topoElementType.Equals( TopoElemType.TopographySurface);
        return _sketchManagerWithOpenings.AddOpenings(element, SketchCurves, sketchShouldBeClosed);
    }

    /// <summary>
    /// The cheap element checks run first, so the rebuild message is shown only when there are cuts
    /// to repeat.
    /// </summary>
    private bool ConsiderCuts(TopoElemType topElementType)
    {
        if (!IsElemValid(InitialElementId))
        {
            return false;
        }
        if (!HasAnyCuts(InitialElementId, topElementType))
        {
            return false;
        }
        // True only when the user's answer is Rebuilding.
        return _rebuildSketchMessage.Post().Equals(SketchRetrievingMethod.Rebuilding);
    }

    private bool HasAnyCuts(ElementId initialElementId, TopoElemType topoElemType)
    {
        return _cutManager.AnyCutsToRepeat(_doc.GetElement(initialElementId), topoElemType);
    }

    private bool IsElemValid(ElementId initialElementId)
    {
        // An invalid id, a missing element or a deleted element all count as not valid.
        if (initialElementId.Equals(ElementId.InvalidElementId))
        {
            return false;
        }
        var elem = _doc.GetElement(InitialElementId);
        if (elem == null)
        {
            return false;
        }
        return elem.IsValidObject;
    }

    private void Initialise(ITopoElement topoElement)
    {
        _doc = topoElement.Document;
    }

    private IList<XYZ> CalculatePointsInsideSketch(IList<XYZ> iniPoints)
    {
        // With no sketch every point counts as inside; otherwise the inside-point definer decides,
        // working against the sketch curves.
        if (!SketchCurves.Any())
        {
            return iniPoints;
        }
        return _isPointInsideDefiner.GetPointsInsideOrOnBorderWithPointChangeElevation(iniPoints, SketchCurves);
    }

    private IList<CurveLoop> CollectSketchLoops()
    {
        // Sketch curves are grouped into ordered loops, and each loop becomes a CurveLoop.
        return GeomUtils.OrderCurves2(SketchCurves).Select(CurveLoop.Create).ToList();
    }

    public static ReferenceGeometry GetInvalid()
    {
        // A null element makes the constructor keep its defaults, so IsValid returns false.
        return new ReferenceGeometry(null, ElementId.InvalidElementId, new List<Curve>(), new List<XYZ>());
    }

    public void CheckDoReferencePointsCoverSketch(NotCoverResult fixMethod,IList<XYZ> points)
    {
        // Without sketch curves nothing changes. Otherwise reference points are marked as changed
        // before the fix is applied, including for Cancel.
        if (!SketchCurves.Any())
        {
            return;
        }
        WereReferencePointsChanged = true;
        switch (fixMethod)
        {
            case NotCoverResult.ChangeBoundary:
                ChangeBoundary();
                break;
            case NotCoverResult.ExtrapolatePointsAndAddToReferenceSurface:
                ExtrapolatePoints(true, points);
                break;
            case NotCoverResult.ExtrapolatePoints:
                ExtrapolatePoints(false, points);
                break;
            case NotCoverResult.Cancel:
                AllPoints = new List<XYZ>();
                SketchCurves = new List<Curve>();
                break;
            case NotCoverResult.ContinueWithoutExtrapolating:
                AddOutsideSketchPointsToAllPoints(points);
                break;
            default:
                // Any NotCoverResult value not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void AddOutsideSketchPointsToAllPoints(IList<XYZ> outsidePoints)
    {
        // Outside points are merged with tolerance into both AllPoints and ReferenceSurfacePoints.
        // The form is rebuilt only when there was at least one point.
        AllPoints=AddPointsWithTolerance(AllPoints, outsidePoints);
        ReferenceSurfacePoints = AddPointsWithTolerance(ReferenceSurfacePoints, outsidePoints);
        if (outsidePoints.Any())
        {
            RecalculateFormFromNew();
        }
    }

    private void ExtrapolatePoints(bool addToReference, IList<XYZ> points)
    {
        // Points are extrapolated against the current Meshes. They always go into AllPoints, and
        // into ReferenceSurfacePoints only when addToReference is true.
        var extrapolatedPoints = GetExtrapolatedPoints(points);
        AllPoints = AddPointsWithTolerance(AllPoints, extrapolatedPoints);
        if (addToReference)
        {
            ReferenceSurfacePoints = AddPointsWithTolerance(ReferenceSurfacePoints, extrapolatedPoints);
        }
        if (extrapolatedPoints.Any())
        {
            RecalculateFormFromNew();
        }
    }

    /// <summary>
    /// A temporary element is built inside a transaction that is rolled back, so nothing stays in
    /// the document; only its edges, meshes and faces are kept. Temporary point mode is on for the
    /// whole transaction, and the temporary points are removed afterwards. The failure processor is
    /// attached before Start.
    /// </summary>
    private void RecalculateFormFromNew()
    {
        using var transaction = new Transaction(_doc);
        var tempPointIdsStorage = IoCContainer.ResolveMain<ITemporaryPointsStorage>();
        tempPointIdsStorage.SetTemporaryMode(true);
        SetFailureProceesor(transaction);
        transaction.Start("SekektFormRecalculatinon");
        var topoElement = CreateNewTopoElement();
        // Regenerate runs before the new element's geometry is read.
        _doc.Regenerate();
        // The nested constructor reads the new element's geometry, with the current sketch and
        // initial points.
        var newReferenceGeometry = new ReferenceGeometry(topoElement, InitialElementId,
            SketchCurves, _initialPoints);
        GetGeometryForm(newReferenceGeometry);
        transaction.RollBack();
        tempPointIdsStorage.SetTemporaryMode(false);
        tempPointIdsStorage.RemoveTemporaryPoints();
    }

    private void SetFailureProceesor(Transaction transaction)
    {
        _failureProcessorFactory.Get(TopoElemType).Set(transaction);
    }

    private void GetGeometryForm(ReferenceGeometry newReferenceGeometry)
    {
        // Only the face-derived lists are copied; the points and the sketch of this object stay as
        // they are.
        CurveEdges = newReferenceGeometry.CurveEdges;
        BorderEdges = newReferenceGeometry.BorderEdges;
        Meshes = newReferenceGeometry.Meshes;
        TopFaces = newReferenceGeometry.TopFaces;
    }

    private ITopoElement CreateNewTopoElement()
    {
        switch (TopoElemType)
        {
            case TopoElemType.TopographySurface:
                return CreateNewTopographySurfaceElement();
            case TopoElemType.Toposolid:
                return CreateNewToposolidElement();
        }
        // Invalid and any other type give null.
        return null;
    }

    private ITopoElement CreateNewTopographySurfaceElement()
    {
        // The topography surface is built from ReferenceSurfacePoints, while the toposolid path
        // uses AllPoints.
        var topoSurface = TopographySurface.Create(_doc, ReferenceSurfacePoints);
        return new TopographySurfaceElement(_doc, topoSurface);
    }

    private ITopoElement CreateNewToposolidElement()
    {
        // SketchLoops is refreshed here, but the toposolid is created with an empty loop list.
        SketchLoops = CollectSketchLoops();
        var toposolid= _referenceToposolidCreator.SmartCreate(_doc, AllPoints, new List<CurveLoop>());
        return _toposolidElementCreator.Create(_doc, toposolid, false);
    }

    private IList<XYZ> GetExtrapolatedPoints(IList<XYZ> points)
    {
        var extrapolatedPoints = _pointsExtrapolator.GetExtrapolatedPointsFromPoints(points, Meshes);
        // Extrapolated points closer than TolerancesManager.r are merged into one.
        return _rTreeXyzComparer.InitialiseAndDistinct(extrapolatedPoints, TolerancesManager.r, true);
    }

    private void ChangeBoundary()
    {
        // Marked as changed before the empty check, so it is set even when nothing else happens.
        WasSketchPossiblyChanged = true;
        if (!SketchCurves.Any())
        {
            return;
        }
        var firstEdge = SketchCurves.FirstOrDefault();
        // The hull is flattened to the Z of the first sketch curve's start point, or to 0 when
        // there is no first curve.
        var elevation= firstEdge==null ? 0 : firstEdge.GetEndPoint(0).Z;
        var convexPoints = _convexHullCreator.Get(_doc, ReferenceSurfacePoints).Select(s=>
            GeomUtils.SetElevation(s, elevation)).ToList();
        // Hull points closer than TolerancesManager.r are merged before lines are made from them.
        var newConvexPoints = _rTreeXyzComparer.InitialiseAndDistinct(convexPoints, TolerancesManager.r, false);
        var convexLines = CreateLinesFromPoints(newConvexPoints);
        if (SketchCurves.Any())
        {
            // The closed hull polygon is united with the existing sketch curves, so the sketch
            // grows to the hull of the reference points.
            SketchCurves = _curveLoopsUniter.Unite(_doc, SketchCurves, convexLines);
            return;
        }
        ReferenceSurfacePoints = new List<XYZ>();
        AllPoints = new List<XYZ>();
    }

    /// <summary>
    /// Builds a closed polygon: each point joins the next, and the last joins the first. For
    /// example, A, B, C, D give AB, BC, CD and DA.
    /// </summary>
    private IList<Curve> CreateLinesFromPoints(IList<XYZ> points)
    {
        var lines = new List<Curve>();
        for (int i=0; i<points.Count; i+=1)
        {
            var nextIndex = i == points.Count - 1 ? 0 : i + 1;
            lines.Add(Line.CreateBound(points[i], points[nextIndex]));
        }
        return lines;
    }

    public IList<XYZ> CheckAreAnySketchPointsOutsideTheReference()
    {
        // The extrapolator checks the sketch curves against the current top faces and returns the
        // points it finds for extrapolating.
        return _pointsExtrapolator.GetPointsForExtrapolating(SketchCurves, TopFaces);
    }

    public void CalculateData()
    {
        // Dispatches on the current type. Invalid does nothing, and any value without a case
        // throws.
        switch (TopoElemType)
        {
            case TopoElemType.TopographySurface:
                CalculateDataForTopographySurface();
                break;
            case TopoElemType.Toposolid:
                CalculateDataForToposolid();
                break;
            default:
                throw new ArgumentOutOfRangeException("topTopoElemType.Type", TopoElemType, null);
            case TopoElemType.Invalid:
                break;
        }
    }

    private void CalculateDataForToposolid()
    {
        // Order matters. The intersector and the elevator receive this object and read its current
        // state. Intersection and tessellation points are added to AllPoints before the
        // inside-sketch filter runs, so the filter includes them.
        SketchLoops = CollectSketchLoops();
        CreasesInsideSketch = _toposolidSketchIntersector.SplitLinesAndGetPartsInsideCurves(Creases, SketchCurves);
        AddSketchIntersectionPoints();
        AddSketchTessellationPoints();
        _allPointsInsideSketch = CalculatePointsInsideSketch(AllPoints);
        // Except also removes duplicates from the result, since it works as a set difference.
        _externalReferenceSurfacePoints = ReferenceSurfacePoints.Except(CalculatePointsInsideSketch(ReferenceSurfacePoints)).ToList();
    }

    private void AddSketchTessellationPoints()
    {
        var points = _sketchTessellationPointElevator.GetPoints(this);
        AllPoints = AddPointsWithTolerance(AllPoints, points);
    }

    private void AddSketchIntersectionPoints()
    {
        var intersections = _toposolidSketchIntersector.GetIntersectionPoints(this);
        AllPoints = AddPointsWithTolerance(AllPoints, intersections);
    }

    private IList<XYZ> AddPointsWithTolerance(IList<XYZ> points, IList<XYZ> newPoints)
    {
        // New points closer than TolerancesManager.r to points already in the list are merged
        // rather than added.
        return _rTreeXyzComparer.AddPointsWithTolerance(points, newPoints, TolerancesManager.r);
    }

    private void CalculateDataForTopographySurface()
    {
        SketchLoops = CollectSketchLoops();
        // Inside points are taken before AllPoints is deduplicated, and external points before
        // ReferenceSurfacePoints is deduplicated.
        _allPointsInsideSketch = CalculatePointsInsideSketch(AllPoints);
        AllPoints = _rTreeXyzComparer.InitialiseAndDistinct(AllPoints, TolerancesManager.r, true).ToList();
        _externalReferenceSurfacePoints = ReferenceSurfacePoints.Except(CalculatePointsInsideSketch(ReferenceSurfacePoints)).ToList();
        ReferenceSurfacePoints = _rTreeXyzComparer.InitialiseAndDistinct(ReferenceSurfacePoints, TolerancesManager.r, true).ToList();
    }

    public void AddToAllPoints(IList<XYZ> points)
    {
        // Empty input leaves AllPoints unchanged.
        if(!points.Any()) return;
        AllPoints = AddPointsWithTolerance(AllPoints, points);
    }

    public void CalculateWereReferenceSurfacePointsWereChanged()
    {
        WereReferencePointsChanged = CheckWereReferencePointsChanged();
    }

    /// <summary>
    /// Checks run in order, and the first true result wins: an explicit change flag, no initial
    /// element, the element lacking the external points storage, a changed element type, a changed
    /// curve edge type, and finally a point comparison in both directions.
    /// </summary>
    private bool CheckWereReferencePointsChanged()
    {
        if (WereReferencePointsChanged)
        {
            return true;
        }
        if (InitialElementId.Equals(ElementId.InvalidElementId))
        {
            return true;
        }
        if (!HaveStorages())
        {
            return true;
        }
        if (CheckDidTypeChange())
        {
            return true;
        }
        if (CheckDidCurveTypeChange())
        {
            return true;
        }
        return DidPointsChange();
    }

    private bool HaveStorages()
    {
        // A missing or deleted element counts as having no storage.
        var element = _doc.GetElement(InitialElementId);
        if (element == null || !element.IsValidObject)
        {
            return false;
        }
        var storagesPointsFounded =
            new ExtensibleStorageFilter(_externalPointsStorage.Guid).PassesFilter(element);
        return storagesPointsFounded;
    }

    private bool DidPointsChange()
    {
        // A point missing in either direction counts as a change. For example, initial {A, B} and
        // reference {A, B, C} give C as missing from the initial set, so the result is true.
        return _pointsComparer.GetMissed(_initialPoints, ReferenceSurfacePoints, false).Any() ||
               _pointsComparer.GetMissed(ReferenceSurfacePoints, _initialPoints, false).Any();
    }

    private bool CheckDidCurveTypeChange()
    {
        // Only a Toposolid initial element can report a change; any other element gives false.
        var iniElem = _doc.GetElement(InitialElementId) as Toposolid;
        if(iniElem == null)
        {
            return false;
        }
        var initialCurveEdgeType = GetCurveEdgeType(iniElem);
        var currentCurveEdge=GetCurrentCurveEdge();
        return (initialCurveEdgeType != currentCurveEdge);
    }

    private int GetCurrentCurveEdge()
    {
        return _propertiesManager.GetCurrentProperties().CurveEdgeCondition;
    }

    private int GetCurveEdgeType(Toposolid elem)
    {
        var toposolidCurveEdgeTypeId = (int)BuiltInParameter.TOPOSOLID_CURVE_EDGE_TYPE;
        var curveEdgeTypeParam = elem.get_Parameter((BuiltInParameter)toposolidCurveEdgeTypeId);
        // A missing parameter and a value of 0 are both treated as 2. For example, 0 gives 2, no
        // parameter gives 2, and 1 stays 1. The result is compared with CurveEdgeCondition from
        // the current properties.
        var curveEdgeType = (curveEdgeTypeParam == null ? 2 : curveEdgeTypeParam.AsInteger());
        if (curveEdgeType == 0)
        {
            curveEdgeType = 2;
        }
        return curveEdgeType;
    }

    private bool CheckDidTypeChange()
    {
        // Compares the class of the initial element with TopoElemType, which comes from the view
        // model.
        var iniElem = _doc.GetElement(InitialElementId);
        var iniTopoType=GetIniType(iniElem);
        return !iniTopoType.Equals(TopoElemType);
    }

    private TopoElemType GetIniType(Element iniElem)
    {
        if (iniElem is TopographySurface)
        {
            return TopoElemType.TopographySurface;
        }
        if (iniElem is Toposolid)
        {
            return TopoElemType.Toposolid;
        }
        // An element that is neither a TopographySurface nor a Toposolid, including null, throws.
        throw new Exception();
    }
}
